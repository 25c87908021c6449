// Stand-in game server: camp requests (the daily claims of the gold, food and hero-portrait supply contracts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		public const int TitleGoldSupply = 5, TitleFoodSupply = 6, TitleHeroPicSupply = 7;	// db_msg_title
		public const int SupplyGold = 20, SupplyFood = 30;	// a day's goods (the gold contract: 600 over 30 days)
		static readonly string[] SupplyKinds = { "gold", "food", "heropic" };

		static partial void RegisterCamp()
		{
			foreach (string kind in SupplyKinds)
			{
				string k = kind;
				Table["daily_" + k + "_acquire"] = (true, r => SupplyAcquire(r, k));
			}
		}

		static bool InContract(Account a, string kind, out (long Start, long End, DateTime Claimed) s) => a.Supplies.TryGetValue(kind, out s) && s.Start <= Accounts.Now && Accounts.Now < s.End;

		/// <summary>daily_gold / daily_food / daily_heropic: the contract's window and whether today's goods were sent.</summary>
		static XElement SupplyNode(Account a, string kind)
		{
			bool on = InContract(a, kind, out var s);
			return new XElement("daily_" + kind, new XAttribute("start_date", on ? s.Start.ToString() : ""), new XAttribute("end_date", on ? s.End.ToString() : ""),
				new XAttribute("contract", on ? 1 : 0), new XAttribute("today_acquired", on && s.Claimed == DateTime.UtcNow.Date ? 1 : 0));
		}

		static IEnumerable<XElement> SupplyNodes(Account a) => SupplyKinds.Select(k => SupplyNode(a, k));

		// A contract sends its day's goods to the mailbox once a day while it runs; without one (none is sold unpaid) the claim is refused.
		static string SupplyAcquire(Request r, string kind)
		{
			var a = r.Acc;
			if (!InContract(a, kind, out var s))
				return "invalid";
			if (s.Claimed == DateTime.UtcNow.Date)
				return "already_acquired";
			a.Supplies[kind] = (s.Start, s.End, DateTime.UtcNow.Date);
			var mail = kind == "gold" ? Mail(a, TitleGoldSupply, 1, SupplyGold, 0) : kind == "food" ? Mail(a, TitleFoodSupply, 3, SupplyFood, 0)
				: Mail(a, TitleHeroPicSupply, 201, 1, Codes.Heroes[Random.Shared.Next(Codes.Heroes.Length)]);
			r.Add(new XElement("daily_" + kind + "_acquire", SupplyNode(a, kind), new XElement("messages", mail)));
			return "success";
		}
	}
}
