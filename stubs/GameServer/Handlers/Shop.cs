// Part of the game-server stand-in: "shop": list (the shops and the player's shop items as sync) and buy
// (pays the item's cost in its currency, gives its reward, counts the purchase).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class ShopHandlers
	{
		const int SLOT_SHOP = 3;	// ShopData.ShopType.SLOT

		public static void Register()
		{
			Handlers.Register("shop", "list", List);
			Handlers.Register("shop", "buy", Buy);
		}

		/// <summary>Whether now is inside a row's startDate..endDate (empty: open).</summary>
		public static bool Open(Dictionary<string, object> row)
		{
			DateTime now = DateTime.Now;
			DateTime t;
			string start = P.Str(row, "startDate", string.Empty);
			string end = P.Str(row, "endDate", string.Empty);
			if (start != string.Empty && DateTime.TryParse(start, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t) && now < t)
				return false;
			if (end != string.Empty && DateTime.TryParse(end, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t) && now > t)
				return false;
			return true;
		}

		static Reply List(Session s, Dictionary<string, object> p)
		{
			Reply r = new Reply(s);
			r.Replace("shop", DataSet.Table("shop").FindAll(Open));
			r.Replace("shopItem", s.User.Table("shopItem"));
			r.result["code"] = 1;
			return r;
		}

		static Reply Buy(Session s, Dictionary<string, object> p)
		{
			int shopID = P.Int(p, "shopID");
			Dictionary<string, object> shop = DataSet.Find("shop", "shopID", shopID);
			Dictionary<string, object> item = s.User.Find("shopItem", "shopItemID", P.Int(p, "shopItemID"));
			if (shop == null || item == null || P.Int(item, "shopID") != shopID)
				return Reply.Error(ErrorCode.CLIENT, "unknown shop item");
			if (!Open(shop))
				return Reply.Error(ErrorCode.CLIENT, "the shop is closed");
			if (P.Int(p, "payType") != 0)
				return Reply.Error(ErrorCode.CLIENT, "unknown pay type");
			int max = P.Int(item, "maxPurchase");
			if (max > 0 && P.Int(item, "purchaseTimes") >= max)
				return Reply.Error(ErrorCode.CLIENT, "bought out");
			int type = P.Int(item, "type");
			int amount = Math.Max(1, P.Int(item, "amount", 1));
			UserState user = s.User;
			Dictionary<string, object> row = user.Row;
			if (type == Rewards.HERO && user.Table("bag").Count + amount > P.Int(row, "heroSlot"))
				return Reply.Error(ErrorCode.CLIENT, "hero slots full");
			if (type == Rewards.EQUIPMENT && user.Table("equipBag").Count + amount > P.Int(row, "equipSlot"))
				return Reply.Error(ErrorCode.CLIENT, "equipment slots full");

			Reply r = new Reply(s);
			if (!Rewards.Spend(r, P.Int(item, "currencyType"), P.Int(item, "cost")))
				return Reply.Error(ErrorCode.CLIENT, "not enough currency");
			Rewards.Gains gains = new Rewards.Gains();
			if (P.Int(shop, "type") == SLOT_SHOP)
			{
				row["heroSlot"] = P.Int(row, "heroSlot") + P.Int(item, "value") * amount;
				r.Update("user", row);
			}
			else if (type == Rewards.ENERGY && P.Int(item, "value") == 0)
			{
				// A stamina refill: up to the maximum.
				Rewards.Stamina(user);
				int gain = Math.Max(0, P.Int(row, "maxAp") - P.Int(row, "ap"));
				Rewards.Give(r, Rewards.ENERGY, gain, 0, gains);
			}
			else if (type == Rewards.HERO || type == Rewards.EQUIPMENT)
			{
				for (int i = 0; i < amount; i++)
					Rewards.Give(r, type, P.Int(item, "value"), 1, gains);
			}
			else
				Rewards.Give(r, type, P.Int(item, "value") * amount, 1, gains);
			item["purchaseTimes"] = P.Int(item, "purchaseTimes") + 1;
			r.Update("shopItem", item);
			gains.Into(r);
			r.result["code"] = 1;
			return r;
		}
	}
}
