// Part of the game-server stand-in: "draw" (gacha): pays the category's cost, draws heroes at random by
// the rates of the category's cards (data tables gachaCategory, gachaCard) into the bag.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class DrawHandlers
	{
		static readonly Random random = new Random();

		public static void Register()
		{
			Handlers.Register("draw", "draw", Draw);
		}

		static Reply Draw(Session s, Dictionary<string, object> p)
		{
			Dictionary<string, object> cat = DataSet.Find("gachaCategory", "drawCatID", P.Int(p, "drawCatID"));
			if (cat == null || !ShopHandlers.Open(cat))
				return Reply.Error(ErrorCode.CLIENT, "unknown draw");
			List<Dictionary<string, object>> cards = DataSet.FindAll("gachaCard", "drawCatID", P.Int(cat, "drawCatID"));
			double total = 0;
			foreach (Dictionary<string, object> c in cards)
				total += Math.Max(0, P.Double(c, "rate"));
			if (total <= 0)
				return Reply.Error(ErrorCode.CLIENT, "nothing to draw");
			int perPay = Math.Max(1, P.Int(cat, "times", 1));
			int draws = P.Int(p, "times") > 0 ? P.Int(p, "times") : perPay;
			int price = (int)Math.Ceiling(P.Int(cat, "cost") * (double)draws / perPay);
			UserState user = s.User;
			if (user.Table("bag").Count + draws > P.Int(user.Row, "heroSlot"))
				return Reply.Error(ErrorCode.CLIENT, "hero slots full");

			Reply r = new Reply(s);
			if (!Rewards.Spend(r, P.Int(cat, "currencyType"), price))
				return Reply.Error(ErrorCode.CLIENT, "not enough currency");
			Rewards.Gains gains = new Rewards.Gains();
			for (int i = 0; i < draws; i++)
			{
				double roll;
				lock (random)
					roll = random.NextDouble() * total;
				Dictionary<string, object> pick = cards[cards.Count - 1];
				foreach (Dictionary<string, object> c in cards)
				{
					roll -= Math.Max(0, P.Double(c, "rate"));
					if (roll < 0)
					{
						pick = c;
						break;
					}
				}
				Rewards.Give(r, Rewards.HERO, P.Int(pick, "cardID"), P.Int(pick, "level", 1), gains);
			}
			gains.Into(r);
			r.result["code"] = 1;
			return r;
		}
	}
}
