// Stand-in game server: friends, mail, daily quests, attendance, events, notices, chat events, coupons and invites.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public class Quest { public int State, Day; public long Expires; public int[] Counts; }

	public static partial class Handlers
	{
		public const int FriendGift = 10, MailDays = 30, InviteDaily = 10, InviteTotal = 100;
		public const int TitleAttendance = 1, TitleCoupon = 2, TitleInvite = 3, TitleSurvey = 4;	// db_msg_title
		const int QReady = 1, QProgress = 2, QGiveUp = 3, QComplete = 4, QAcquired = 5;

		// What the operator publishes: notices (<notice id><message language message/></notice>), event bonuses
		// (<event_bonus start_datetime end_datetime silver_r .../>), coupons, and the chat events every player sees.
		public static readonly List<XElement> Notices = new List<XElement>(), EventBonuses = new List<XElement>();
		public static readonly Dictionary<string, (int Event, long Expires, int Prize, int Count)> Coupons = new Dictionary<string, (int, long, int, int)>();
		public static readonly List<(long Time, string Text)> ChatLog = new List<(long, string)>();
		// The chat event codes (Constant.ChatEvent.EventCode) of the actions the server announces.
		public const int ChatHeroPicEvent = 101, ChatHeroPicChapter = 102, ChatHeroPicBuy = 104, ChatHeroPicQuest = 106,
			ChatItemChapter = 202, ChatItemGamble = 204, ChatItemRaid = 205, ChatItemDispatch = 206, ChatHeroGradeUp = 301;

		// Daily quests: holder 0 Thessia, 1-4 the NPCs; codes and types as db_dailyQuest lists them; type = what the server counts.
		static readonly (int Holder, int Code, int Type, int Count)[] QuestDefs = { (0, 1, 10002, 3), (0, 2, 501, 1), (0, 3, 106, 1), (1, 11, 303, 1), (2, 12, 10301, 1), (3, 13, 106, 1), (4, 14, 106, 3) };
		static readonly (int Code, int Count)[] QuestPrizes = { (2, 1000), (2, 500), (2, 500), (2, 500), (2, 500) };	// per holder: CommonType, count
		static readonly (int Code, int Count, int Param1)[] AttendancePrizes = { (2, 500, 0), (3, 10, 0), (2, 1000, 0), (4, 10, 0), (2, 2000, 0), (3, 20, 0), (1, 10, 0) };
		// The replies the client credits to quests (DailyQuestMgr.SuccessQuest), counted here as the server serves them.
		static readonly (string Php, int Type)[] QuestEvents = { ("pvp_battle_start", 10201), ("pic_consume", 203), ("dispatch_complete", 10301), ("item_gamble", 106),
			("heropic2_buy", 303), ("dailydungeon_cherry_acquire", 10101), ("quest_npc_prize", 501), ("node_battle_end", 10002), ("pvp_battle_end", 10202) };

		static partial void RegisterSocial()
		{
			Table["friend_find"] = (true, FriendFind);
			Table["friend_recommend_list"] = (true, FriendRecommendList);
			Table["friend_request"] = (true, FriendRequest);
			Table["friend_accept"] = (true, FriendAccept);
			Table["friend_deny"] = (true, r => r.Acc.FriendRequests.Remove(FriendNid(r, "friend_deny")) ? "success" : "invalid");
			Table["friend_break"] = (true, FriendBreak);
			Table["friend_point_give"] = (true, FriendPointGive);
			Table["friend_point_take"] = (true, FriendPointTake);
			Table["external_friend_invite"] = (true, ExternalFriendInvite);
			Table["message_list"] = (true, r => { r.Add(new XElement("messages", r.Acc.Messages), ChatFeed(r.Acc)); return "success"; });
			Table["message_acquire"] = (true, MessageAcquire);
			Table["event_notice_info"] = (true, r => { r.Add(new XElement("notices", Notices), ChatFeed(r.Acc)); return "success"; });
			Table["event_bonus_info"] = (true, r => { r.Add(new XElement("event_bonuses", EventBonuses)); return "success"; });
			Table["coupon_use"] = (true, CouponUse);
			Table["quest_info"] = (true, r => { r.Add(QuestInfoNode(r.Acc, 0, 1, 2, 3, 4)); return "success"; });
			Table["quest_reset"] = (true, r => { r.Acc.Quests.Clear(); return "success"; });	// the developer menu: today's quests start over
			foreach (string kind in new[] { "accept", "giveup", "prize" })
			{
				string k = kind;
				Table["quest_thessia_" + k] = (true, r => QuestStep(r, 0, k));
				Table["quest_npc_" + k] = (true, r => QuestStep(r, int.TryParse(r.Attr("quest_npc_" + k, "type"), out int t) && t > 0 ? t : -1, k));
			}
			foreach (var (php, type) in QuestEvents)
				if (Table.TryGetValue(php, out var h))
					Table[php] = (h.NeedsToken, r =>
					{
						string res = h.Run(r);
						if (res == "success" && (!php.EndsWith("_battle_end") || (string)r.Out.Element("node_battle_end")?.Element("battle_result")?.Element("result") == "win"))
							QuestCount(r.Acc, type);
						return res;
					});
		}

		static int FriendNid(Request r, string node) => int.TryParse((string)r.In.Element(node)?.Element("friend")?.Attribute("nid"), out int n) ? n : 0;
		static XElement FriendPointNode(Account a) => new XElement("user", new XElement("friend_point", new XAttribute("cur", a.FriendPoint), new XAttribute("max", Account.FriendPointMax)));
		static IEnumerable<Account> Others(Account a) => Accounts.All.Where(x => x != a && x.Name.Length > 0);

		static string FriendFind(Request r)
		{
			var f = Accounts.ByName(r.Attr("friend_find", "sid").Trim());
			if (f == null || f == r.Acc)
				return "invalid username";
			r.Add(new XElement("friend_find", f.FriendNode("friend")));
			return "success";
		}

		static string FriendRecommendList(Request r)
		{
			var a = r.Acc;
			r.Add(new XElement("friend_recommend_list", Others(a).Where(f => !a.Friends.Contains(f.Nid) && !f.FriendRequests.Contains(a.Nid) && !a.FriendRequests.Contains(f.Nid))
				.OrderByDescending(f => f.LastLogin).Take(10).Select(f => f.FriendNode("friend"))));
			return "success";
		}

		static string FriendRequest(Request r)
		{
			var a = r.Acc;
			var f = Accounts.Get(FriendNid(r, "friend_request"));
			if (f == null || f == a)
				return "invalid";
			if (a.Friends.Contains(f.Nid))
				return "already_friend";
			if (f.FriendRequests.Contains(a.Nid))
				return "already_request";
			if (a.Friends.Count >= Account.FriendMax)
				return "not_enough_friend_slot";
			if (f.Friends.Count >= Account.FriendMax)
				return "not_enough_opponent_friend_slot";
			f.FriendRequests.Add(a.Nid);
			r.Add(new XElement("friend_request", new XElement("friend", new XAttribute("nid", f.Nid))));
			return "success";
		}

		static string FriendAccept(Request r)
		{
			var a = r.Acc;
			int nid = FriendNid(r, "friend_accept");
			var f = Accounts.Get(nid);
			if (f == null || !a.FriendRequests.Contains(nid))
				return "invalid";
			if (a.Friends.Contains(nid))
				return "already_friend";
			if (a.Friends.Count >= Account.FriendMax)
				return "not_enough_friend_slot";
			if (f.Friends.Count >= Account.FriendMax)
				return "not_enough_opponent_friend_slot";
			a.FriendRequests.Remove(nid);
			f.FriendRequests.Remove(a.Nid);
			a.Friends.Add(nid);
			f.Friends.Add(a.Nid);
			return "success";
		}

		static string FriendBreak(Request r)
		{
			var a = r.Acc;
			int nid = FriendNid(r, "friend_break");
			if (!a.Friends.Remove(nid))
				return "not_friend";
			var f = Accounts.Get(nid);
			f?.Friends.Remove(a.Nid);
			a.PointSent.Remove(nid); a.PointGifts.Remove(nid);
			f?.PointSent.Remove(a.Nid); f?.PointGifts.Remove(a.Nid);
			return "success";
		}

		static string FriendPointGive(Request r)
		{
			var a = r.Acc;
			int nid = FriendNid(r, "friend_point_give");
			var f = Accounts.Get(nid);
			if (f == null || !a.Friends.Contains(nid))
				return "not_friend";
			long now = Accounts.Now;
			if (a.PointSent.TryGetValue(nid, out long last) && now - last < 86400)
				return "already_sent";
			a.PointSent[nid] = now;
			f.PointGifts.Add(a.Nid);
			a.FriendPoint = Math.Min(Account.FriendPointMax, a.FriendPoint + FriendGift);
			r.Add(FriendPointNode(a), new XElement("friend_point_give", new XElement("friend", new XAttribute("nid", nid), new XAttribute("last_point_send", now))));
			return "success";
		}

		static string FriendPointTake(Request r)
		{
			var a = r.Acc;
			var from = r.Attr("friend_point_take", "all") == "1" ? a.PointGifts.ToList() : new List<int> { FriendNid(r, "friend_point_take") };
			if (!from.All(a.PointGifts.Contains))
				return "no_point";
			foreach (int nid in from)
				a.PointGifts.Remove(nid);
			a.FriendPoint = Math.Min(Account.FriendPointMax, a.FriendPoint + FriendGift * from.Count);
			r.Add(FriendPointNode(a));
			return "success";
		}

		static string ExternalFriendInvite(Request r)
		{
			var a = r.Acc;
			string id = r.Attr("external_friend_invite", "id"), platform = r.Attr("external_friend_invite", "platform");
			if (id.Length == 0 || platform.Length == 0)
				return "invalid";
			long now = Accounts.Now, today = now - now % 86400;
			bool known = a.Invites.TryGetValue(id, out var inv);
			if (!known && a.Invites.Count >= InviteTotal)
				return "total_invite_limit";
			if (a.Invites.Values.Count(v => v.Last >= today) >= InviteDaily)
				return "daily_invite_limit";
			if (known && now - inv.Last < 31 * 86400)
				return "invalid";
			a.Invites[id] = (platform, known ? inv.First : now, now);
			r.Add(InviteNode(id, a.Invites[id]), new XElement("messages", known ? null : Mail(a, TitleInvite, 2, 500, 0)));
			return "success";
		}

		static XElement InviteNode(string id, (string Platform, long First, long Last) inv) => new XElement("external_friend_invite", new XAttribute("platform", inv.Platform),
			new XAttribute("id", id), new XAttribute("first_invite_datetime", inv.First), new XAttribute("last_invite_datetime", inv.Last));

		// The invites the account sent, as camp_initialize lists them.
		static XElement InviteList(Account a) => new XElement("external_friend_invite_list", a.Invites.Select(i => InviteNode(i.Key, i.Value)));

		/// <summary>A new message in the account's mailbox, as message_list lists it.</summary>
		public static XElement Mail(Account a, int title, int prize, int count, int param1, string titleParam = "")
		{
			var m = new XElement("message", new XAttribute("id", a.NextId++), new XAttribute("expired_date", Accounts.Now + MailDays * 86400),
				new XElement("title", new XAttribute("code", title), new XAttribute("param1", titleParam), new XAttribute("param2", "")),
				new XElement("prize", new XAttribute("code", prize), new XAttribute("count", count), new XAttribute("param1", param1)));
			a.Messages.Add(m);
			return m;
		}

		/// <summary>Gives a fixed prize (CommonType code) to the account; the nodes Util.GetPrizeData reads, or null for a kind not given out.</summary>
		static XElement GivePrize(Account a, int code, int count, int param1, int chatEvent)
		{
			var p = new XElement("prize");
			switch (code)
			{
				case 1: a.Gold += count; p.Add(new XElement("gold", count)); break;
				case 2: a.Silver += count; p.Add(new XElement("silver", count)); break;
				case 3: a.Food += count; p.Add(new XElement("food", count)); break;
				case 4: a.FriendPoint = Math.Min(Account.FriendPointMax, a.FriendPoint + count); p.Add(new XElement("friend_point", count)); break;
				case 5: a.ScochStone += count; p.Add(new XElement("scoch_stone", count)); break;
				case 6: a.Cards[param1] = a.Cards.GetValueOrDefault(param1) + count; p.Add(new XElement("card", new XAttribute("code", param1), new XAttribute("count", count))); break;
				case int c when c >= 111 && c <= 115 || c == 121:
					a.Cherries[c == 121 ? 5 : c - 111] += count;
					p.Add(new XElement("cherry", new XAttribute(Account.CherryNames[c == 121 ? 5 : c - 111], count)));
					break;
				case 201:
					var pic = new XElement("heropic", new XAttribute("id", a.NextId++), new XAttribute("hero_code", param1));
					a.HeroPics.Add(pic);
					p.Add(pic);
					Chat(a, chatEvent, "param1:" + param1);
					break;
				case 301:
					var item = new Item { Id = a.NextId++, Code = param1 };
					a.Items.Add(item);
					p.Add(new XElement("item", new XAttribute("id", item.Id), new XAttribute("code", item.Code), new XAttribute("level", item.Level)));
					break;
				default: return null;
			}
			return p;
		}

		/// <summary>An action of the account that every player's chat shows (ChatUtil composes its text from the event's code and params).</summary>
		static void Chat(Account a, int code, string parameters) =>
			ChatLog.Add((Accounts.Now, string.Format("user_id:{0}|username:{1}|user_level:{2}|event_code:{3}|{4}", a.Nid, a.Name, a.Level, code, parameters)));

		// An item the action gave: its code, count, grade and level.
		static void ChatItem(Account a, int code, Item i) => Chat(a, code, string.Format("param1:{0}|param2:1|param3:{1}|param4:{2}", i.Code, ItemBase.GetValueOrDefault(i.Code).Grade, i.Level));

		static int PrizeAttr(XElement prize, string name) => int.TryParse((string)prize.Attribute(name), out int v) ? v : 0;

		static string MessageAcquire(Request r)
		{
			var a = r.Acc;
			var m = a.Messages.FirstOrDefault(x => (string)x.Attribute("id") == (string)r.In.Element("message_acquire")?.Element("message")?.Attribute("id"));
			if (m == null)
				return "invalid";
			a.Messages.Remove(m);
			if ((long)m.Attribute("expired_date") < Accounts.Now)
				return "expired";
			var pz = m.Element("prize");
			if (PrizeAttr(pz, "code") == 301 && a.Items.Count(i => i.HeroId == 0) >= a.ItemSlots)
			{
				a.Messages.Add(m);
				return "item_stock_is_full";
			}
			var prize = GivePrize(a, PrizeAttr(pz, "code"), PrizeAttr(pz, "count"), PrizeAttr(pz, "param1"), ChatHeroPicEvent);
			if (prize == null)
				return "invalid";
			r.Add(new XElement("message_acquire", prize));
			return "success";
		}

		/// <summary>The chat events of every player since this account last heard.</summary>
		static XElement ChatFeed(Account a)
		{
			var feed = new XElement("chat_events", ChatLog.Skip(a.ChatSeen).Select(e => new XElement("chat_event", new XAttribute("datetime", e.Time), new XAttribute("text", e.Text))));
			a.ChatSeen = ChatLog.Count;
			return feed;
		}

		static string CouponUse(Request r)
		{
			var a = r.Acc;
			string id = r.Attr("coupon_use", "coupon_id").ToUpperInvariant();
			if (!Coupons.TryGetValue(id, out var c))
				return "invalid_coupon";
			if (a.Coupons.Contains(id))
				return "acquired_coupon";
			if (c.Expires < Accounts.Now)
				return "expired_coupon";
			if (!a.Coupons.Add("event:" + c.Event))
				return "acquired_event";
			a.Coupons.Add(id);
			r.Add(new XElement("messages", Mail(a, TitleCoupon, c.Prize, c.Count, 0)));
			return "success";
		}

		/// <summary>The attendance calendar and today's prize as mail (event_attendance_check).</summary>
		static object[] AttendanceNodes(Account a)
		{
			var p = AttendancePrizes[a.AttendDays - 1];
			return new object[] {
				new XElement("attendance_prizes", AttendancePrizes.Select((x, i) => new XElement("attendance_prize", new XAttribute("day", i + 1),
					new XElement("prize", new XAttribute("code", x.Code), new XAttribute("count", x.Count), new XAttribute("param1", x.Param1))))),
				new XElement("messages", Mail(a, TitleAttendance, p.Code, p.Count, p.Param1, a.AttendDays.ToString())) };
		}

		// ---- daily quests: a new day's set is ready to accept; counts run while accepted; all done -> complete -> prize once.
		static Quest QuestOf(Account a, int holder)
		{
			int day = (int)(Accounts.Now / 86400);
			if (!a.Quests.TryGetValue(holder, out var q) || q.Day != day)
				a.Quests[holder] = q = new Quest { State = QReady, Day = day, Expires = (day + 1) * 86400L, Counts = new int[QuestDefs.Count(d => d.Holder == holder)] };
			return q;
		}

		static void QuestCount(Account a, int type)
		{
			for (int holder = 0; holder < QuestPrizes.Length; holder++)
			{
				var q = QuestOf(a, holder);
				var defs = QuestDefs.Where(d => d.Holder == holder).ToArray();
				if (q.State != QProgress)
					continue;
				for (int i = 0; i < defs.Length; i++)
					if (defs[i].Type == type && q.Counts[i] < defs[i].Count)
					{
						q.Counts[i]++;
						break;
					}
				if (defs.Select((d, i) => q.Counts[i] >= d.Count).All(x => x))
					q.State = QComplete;
			}
		}

		static XElement QuestInfoNode(Account a, params int[] holders)
		{
			XElement Node(int holder, string name)
			{
				var q = QuestOf(a, holder);
				var quests = QuestDefs.Where(d => d.Holder == holder).Select((d, i) => new XElement("quest", new XAttribute("code", d.Code), new XAttribute("cur_count", q.Counts[i]), new XAttribute("complete_count", d.Count)));
				var n = new XElement(name, new XAttribute("state", q.State), new XAttribute("expired_date", q.Expires),
					new XElement("prize", new XAttribute("code", QuestPrizes[holder].Code), new XAttribute("count", QuestPrizes[holder].Count)));
				if (holder == 0)
					n.Add(new XAttribute("level", a.Level), new XElement("quests", quests));
				else
					n.Add(new XAttribute("type", holder), quests);
				return n;
			}
			return new XElement("quest_info", holders.Contains(0) ? Node(0, "quest_thessia") : null,
				new XElement("quest_npcs", holders.Where(h => h > 0).Select(h => Node(h, "quest_npc"))));
		}

		static string QuestStep(Request r, int holder, string kind)
		{
			if (holder < 0 || holder >= QuestPrizes.Length)
				return "invalid";
			var a = r.Acc;
			var q = QuestOf(a, holder);
			switch (kind)
			{
				case "accept":
					if (q.State == QProgress || q.State == QComplete)
						return "quest_running";
					if (q.State != QReady)
						return "time_over";
					q.State = QProgress;
					return "success";
				case "giveup":
					if (q.State != QProgress)
						return "invalid";
					q.State = QGiveUp;
					return "success";
				default:
					if (q.State != QComplete)
						return "invalid";
					q.State = QAcquired;
					var prize = GivePrize(a, QuestPrizes[holder].Code, QuestPrizes[holder].Count, 0, ChatHeroPicQuest);
					r.Add(new XElement(holder == 0 ? "quest_thessia_prize" : "quest_npc_prize", prize), QuestInfoNode(a, holder));
					return "success";
			}
		}
	}
}
