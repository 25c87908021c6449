// Stand-in game server: one method per php request, each answering with the nodes the client's Protocol class reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		public static readonly Dictionary<string, (bool NeedsToken, Func<Request, string> Run)> Table = new Dictionary<string, (bool, Func<Request, string>)>
		{
			["member_signup"] = (false, MemberSignup),
			["member_login"] = (false, MemberLogin),
			["member_platform_change"] = (true, MemberPlatformChange),
			["username_register"] = (true, UsernameRegister),
			["symbol_select"] = (true, SymbolSelect),
			["camp_initialize"] = (true, CampInitialize),
			["purchase_check"] = (true, PurchaseCheck),
			["event_prize_acquire"] = (true, EventPrizeAcquire),
			["item_list"] = (true, ItemList),
			["friend_list"] = (true, FriendList),
			["friend_request_list"] = (true, FriendRequestList),
			["pic_list"] = (true, PicList),
			["expedition_info"] = (true, ExpeditionInfo),
			["map_info"] = (true, r => { r.Add(new XElement("map_clear_prizes", MapClearPrizeNodes(r.Acc))); return "success"; }),
			["herobook_info"] = (true, HeroBookInfo),
			["tutorial_info"] = (true, r => { r.Add(new XElement("tutorial", new XAttribute("state", r.Acc.TutorialState))); return "success"; }),
			["server_time_info"] = (true, r => { r.Add(new XElement("server_time", Accounts.Now)); return "success"; }),
			["client_step_report"] = (true, r => "success"),
			["gechard_info"] = (true, r => { r.Add(GechardInfo(r.Acc)); return "success"; }),
			["event_attendance_check"] = (true, AttendanceCheck),
		};

		// Prices the client reads from camp_initialize's config/charge entries.
		static readonly (string Name, string Currency, int Amount)[] Charges =
		{
			("hero_reset", "gold", 100), ("1card_gamble", "silver", 1000), ("5card_gamble", "silver", 4500), ("10card_gamble", "silver", 8000),
			("dispatch_refresh", "gold", 10), ("dispatch_30min_reduction", "gold", 5), ("dispatch_giveup", "silver", 500), ("dispatch_item_prize", "gold", 10),
			("pvp_today_reset", "gold", 50), ("goldpic_buy", "gold", 100), ("silverpic_buy", "silver", 10000),
			("heropic_grade_e_consume", "silver", 100), ("heropic_grade_d_consume", "silver", 200), ("heropic_grade_c_consume", "silver", 400),
			("heropic_grade_b_consume", "silver", 800), ("heropic_grade_a_consume", "silver", 1600), ("heropic_grade_s_consume", "silver", 3200),
			("hero_revive", "gold", 10), ("battle_retry", "gold", 10),
		};

		// Each area registers its requests in its own file (Handlers.<Area>.cs).
		static partial void RegisterHeroes();
		static partial void RegisterItems();
		static partial void RegisterDungeons();
		static partial void RegisterPvp();
		static partial void RegisterSocial();
		static partial void RegisterTemple();
		static partial void RegisterExpedition();
		static partial void RegisterRaid();
		static partial void RegisterCamp();

		static Handlers()
		{
			RegisterHeroes();
			RegisterItems();
			RegisterDungeons();
			RegisterPvp();
			RegisterSocial();
			RegisterTemple();
			RegisterExpedition();
			RegisterRaid();
			RegisterCamp();
			// Purchases: the store never confirms one, so no receipt verifies and nothing is granted.
			foreach (string family in new[] { "gold_buy", "daily_gold_buy", "limited_sale_buy", "starter_pack_buy", "loser_pack_buy", "gechard_buy" })
			{
				string f = family;
				Table[f + "_step1"] = (true, r => { r.Add(new XElement(f, new XAttribute("developer_payload", Guid.NewGuid().ToString("N")))); return "success"; });
				Table[f + "_step2"] = (true, r => "verify_fail");
				Table[f + "_step3"] = (true, r => "verify_fail");
				Table[f + "_for_apple"] = (true, r => "verify_fail");
			}
		}

		static bool Credentials(XElement n, out int platform, out string key)
		{
			key = null;
			if (n == null || !int.TryParse((string)n.Attribute("platform"), out platform))
			{
				platform = 0;
				return false;
			}
			key = (string)n.Attribute(platform == 1 || platform == 100 ? "account" : platform == 2 || platform == 3 ? "access_token" : "-");
			return !string.IsNullOrEmpty(key);
		}

		static string MemberSignup(Request r)
		{
			var n = r.In.Element("member_signup");
			if (!Credentials(n, out int platform, out string key))
				return "invalid";
			if (Accounts.Find(platform, key) != null)
				return "duplicated";
			string pwd = (string)n.Attribute("password");
			if ((platform == 1 || platform == 100) && string.IsNullOrEmpty(pwd))
				return "invalid";
			Accounts.Add(platform, key, pwd);
			return "success";
		}

		static string MemberLogin(Request r)
		{
			var n = r.In.Element("member_login");
			var a = Credentials(n, out int platform, out string key) ? Accounts.Find(platform, key) : null;
			if (a == null || (a.Password != null && a.Password != (string)n.Attribute("password")))
				return "invalid";
			if (Operator.IsBlocked(a))
				return "blocked";
			a.Session = Guid.NewGuid().ToString("N");
			a.LastLogin = Accounts.Now;
			r.Add(new XElement("server_locale", 1),
				new XElement("token", new XAttribute("nid", a.Nid), new XAttribute("sid", a.Session)),
				new XElement("user", new XAttribute("nid", a.Nid), new XAttribute("sid", a.Name), new XAttribute("cs_code", "CS" + a.Nid)),
				new XElement("symbol", a.Symbol));
			return "success";
		}

		static string MemberPlatformChange(Request r)
		{
			var n = r.In.Element("member_platform_change");
			string token = (string)n?.Element("platform")?.Attribute("access_token");
			int target = r.Attr("member_platform_change", "target_platform") == "2" ? 2 : r.Attr("member_platform_change", "target_platform") == "3" ? 3 : 0;
			if (r.Acc.Platform != 1 || r.Attr("member_platform_change", "account") != r.Acc.Key || r.Attr("member_platform_change", "password") != r.Acc.Password
				|| target == 0 || string.IsNullOrEmpty(token))
				return "invalid";
			if (Accounts.Find(target, token) != null)
				return "already_exist";
			Accounts.Rekey(r.Acc, target, token);
			return "success";
		}

		static string UsernameRegister(Request r)
		{
			string name = ((string)r.In.Element("username") ?? string.Empty).Trim();
			if (r.Acc.Name.Length > 0 || name.Length < 2 || name.Length > 16)
				return "illegal";
			if (Accounts.ByName(name) != null)
				return "duplicated";
			r.Acc.Name = name;
			r.Add(new XElement("user", new XAttribute("nid", r.Acc.Nid), new XAttribute("sid", name), new XAttribute("cs_code", "CS" + r.Acc.Nid)));
			return "success";
		}

		static string SymbolSelect(Request r)
		{
			if (!int.TryParse((string)r.In.Element("symbol"), out int symbol) || symbol < 0)
				return "fail";
			r.Acc.Symbol = symbol;
			r.Add(new XElement("symbol", symbol));
			return "success";
		}

		static XElement HeroNode(Hero h) => HeroInfo(h);	// Handlers.Heroes.cs

		static string CampInitialize(Request r)
		{
			var a = r.Acc;
			long now = Accounts.Now;
			r.Add(new XElement("server_time", now),
				new XElement("user", new XAttribute("nid", a.Nid), new XAttribute("sid", a.Name),
					new XElement("friend_info", new XAttribute("cur", a.Friends.Count), new XAttribute("max", Account.FriendMax)),
					new XElement("friend_point", new XAttribute("cur", a.FriendPoint), new XAttribute("max", Account.FriendPointMax)),
					new XElement("episode", new XAttribute("last_clear_map_id", a.LastClearMapId), new XElement("choice_maps")),
					new XElement("level", a.Level), new XElement("exp", a.Exp), new XElement("next_exp", Account.NextExp(a.Level)),
					a.FoodNode(), new XElement("silver", a.Silver), new XElement("gold", a.Gold), new XElement("scoch_stone", a.ScochStone), a.CherryNode(),
					new XElement("timepic", new XAttribute("next_time", Shop(a).TimePicNext), new XAttribute("interval", 86400)),
					new XElement("goldpic", new XAttribute("last_buy_time", 0), new XAttribute("interval", 86400)),
					new XElement("markers", new XElement("marker", new XAttribute("code", Codes.Marker), new XAttribute("active", 1), new XAttribute("expired_date", 0)))),
				new XElement("acquired_person_codes", string.Join(",", a.PersonCodes)),
				SupplyNodes(a),
				new XElement("gold_purchase_count", 0),
				new XElement("acquired_event_prizes", a.EventPrizes.Select(c => new XElement("event", new XAttribute("code", c)))),
				new XElement("notices", Notices), LimitedSale(a), InviteList(a),
				new XElement("refresh_interval", new XAttribute("message_list_in_camp", 300), new XAttribute("message_list_explicit", 0),
					new XAttribute("friend_list_in_camp", 300), new XAttribute("friend_list_explicit", 0)),
				new XElement("herolist", a.Heroes.Select(HeroNode)),
				new XElement("hero_skins", a.Skins.Select(k => new XElement("hero_skin", new XAttribute("person_code", k.Person), new XAttribute("skin_code", k.Skin)))),
				new XElement("teams", a.Teams.Select(t => new XElement("team", new XAttribute("id", t.Id), new XAttribute("leader_hero_id", t.LeaderHeroId),
						t.Slots.Select(s => new XElement("hero", new XAttribute("id", s.HeroId), new XAttribute("x", s.X), new XAttribute("y", s.Y))))),
					new XElement("team_ace", new XAttribute("id", a.AceTeam))),
				new XElement("card_stock", a.Cards.Select(c => new XElement("card", new XAttribute("code", c.Key), new XAttribute("count", c.Value)))),
				new XElement("config", Charges.Select(c => new XElement("charge", new XAttribute("name", c.Name), new XAttribute(c.Currency, c.Amount))), TeamAddCharge()),
				RaidList(LiveRaids(a)),
				new XElement("starter_pack_purchase_count", 0),
				new XElement("loser_pack_purchase_count", 0));
			return "success";
		}

		static string PurchaseCheck(Request r)
		{
			// Purchases verified by the store but not yet granted: the store never confirms one.
			r.Add(new XElement("purchase_check"));
			return "success";
		}

		static string EventPrizeAcquire(Request r)
		{
			if (!int.TryParse(r.Attr("event_prize_acquire", "event_code"), out int code))
				return "invalid";
			r.Add(new XElement("event_prize_acquire", new XAttribute("event_code", code)));
			return r.Acc.EventPrizes.Add(code) ? "success" : "already_acquired";
		}

		static XElement ItemNode(Item i) => new XElement("item", new XAttribute("id", i.Id), new XAttribute("code", i.Code), new XAttribute("level", i.Level),
			i.HeroId == 0 ? null : new[] { new XAttribute("hero_id", i.HeroId), new XAttribute("part", i.Part) },
			i.Polish.SelectMany((p, n) => new[] { new XAttribute("pol" + (n + 1) + "_type", p.Type), new XAttribute("pol" + (n + 1) + "_value", p.Value),
				new XAttribute("pol" + (n + 1) + "_grade", p.Grade) }));

		static string ItemList(Request r)
		{
			var a = r.Acc;
			r.Add(a.UserIdNode(),
				new XElement("item_stock", new XAttribute("slot_count", a.ItemSlots), a.Items.Where(i => i.HeroId == 0).Select(ItemNode)),
				new XElement("item_hero", a.Items.Where(i => i.HeroId != 0).Select(ItemNode)),
				new XElement("item_upgrade_config",
					new XElement("option_cost", new[] { ("pray1", "gold", 10), ("pray2", "gold", 20), ("pray3", "gold", 30), ("protect", "silver", 1000) }
						.Select(o => new XElement("option", new XAttribute("name", o.Item1), new XAttribute(o.Item2, o.Item3)))),
					new XElement("cooltime")));
			return "success";
		}

		static string FriendList(Request r)
		{
			r.Add(new XElement("friend_list", new XAttribute("max", Account.FriendMax),
				r.Acc.Friends.Select(Accounts.Get).Where(f => f != null).Select(f =>
				{
					var node = f.FriendNode("friend");
					node.Add(new XAttribute("last_point_send", r.Acc.PointSent.GetValueOrDefault(f.Nid)), new XAttribute("has_received_point", r.Acc.PointGifts.Contains(f.Nid) ? 1 : 0));
					return node;
				})));
			return "success";
		}

		static string FriendRequestList(Request r)
		{
			r.Add(new XElement("friend_request_list", r.Acc.FriendRequests.Select(Accounts.Get).Where(f => f != null).Select(f => f.FriendNode("friend"))));
			return "success";
		}

		static string PicList(Request r)
		{
			r.Add(new XElement("heropic_list", r.Acc.HeroPics), new XElement("gradepic_list", r.Acc.GradePics.Select(g => new XElement("gradepic", new XAttribute("grade", g.Key), new XAttribute("count", g.Value)))));
			return "success";
		}

		static string ExpeditionInfo(Request r)
		{
			r.Add(ExpeditionNode(r.Acc, "expedition_info"));	// Handlers.Expedition.cs
			return "success";
		}

		static string HeroBookInfo(Request r)
		{
			r.Add(new XElement("acquired_person_codes", string.Join(",", r.Acc.PersonCodes)), new XElement("herobook_info", BookPages(r.Acc)));
			return "success";
		}

		static string AttendanceCheck(Request r)
		{
			var today = DateTime.UtcNow.Date;
			if (r.Acc.LastAttend == today)
				return "already_attend";
			r.Acc.LastAttend = today;
			r.Acc.AttendDays = r.Acc.AttendDays % AttendancePrizes.Length + 1;
			r.Add(new XElement("event_attendance_check", new XAttribute("last_day", r.Acc.AttendDays), AttendanceNodes(r.Acc)));
			return "success";
		}
	}
}
