// Part of the game-server stand-in: "item" use: a ticket of the player's items is used up: the stamina
// ticket refills stamina, the times ticket refills the plays of the limited stages, the battle items
// (rebirth, bomb, hp, sp, shield) are counted per day in itemUsed.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class ItemHandlers
	{
		public static void Register()
		{
			Handlers.Register("item", "use", Use);
		}

		static Reply Use(Session s, Dictionary<string, object> p)
		{
			int type = P.Int(p, "type");
			string name = Rewards.ItemName(type);
			if (name == null || type == Rewards.EXPLORERKEY || type == Rewards.MYSTERYBAG)
				return Reply.Error(ErrorCode.CLIENT, "not a usable item");
			UserState user = s.User;
			Reply r = new Reply(s);
			Dictionary<string, object> row = r.UserRow();
			Rewards.Gains gains = new Rewards.Gains();
			if (type == Rewards.ENERGYTICKET)
			{
				Rewards.Stamina(user);
				if (P.Int(row, "ap") >= P.Int(row, "maxAp"))
					return Reply.Error(ErrorCode.CLIENT, "stamina is full");
				if (!Rewards.SpendByName(r, name, 1))
					return Reply.Error(ErrorCode.CLIENT, "no ticket");
				Rewards.Give(r, Rewards.ENERGY, P.Int(row, "maxAp") - P.Int(row, "ap"), 0, gains);
			}
			else if (type == Rewards.TIMESTICKET)
			{
				List<Dictionary<string, object>> refill = new List<Dictionary<string, object>>();
				foreach (Dictionary<string, object> stage in user.Table("stage"))
				{
					Dictionary<string, object> data = DataSet.Find("stage", "stageID", P.Int(stage, "stageID"));
					if (StageHandlers.Limited(stage) && data != null && P.Int(stage, "times") < P.Int(data, "maxTimes"))
						refill.Add(stage);
				}
				if (refill.Count == 0)
					return Reply.Error(ErrorCode.CLIENT, "no stage to refill");
				if (!Rewards.SpendByName(r, name, 1))
					return Reply.Error(ErrorCode.CLIENT, "no ticket");
				foreach (Dictionary<string, object> stage in refill)
				{
					stage["times"] = P.Int(DataSet.Find("stage", "stageID", P.Int(stage, "stageID")), "maxTimes");
					r.Update("stage", stage);
				}
			}
			else
			{
				if (!Rewards.SpendByName(r, name, 1))
					return Reply.Error(ErrorCode.CLIENT, "no ticket");
				Dictionary<string, object> used = user.Find("itemUsed", "type", type);
				string today = Reply.Time(DateTime.Now).Substring(0, 10);
				if (used == null)
					used = new Dictionary<string, object> { { "type", type }, { "count", 0 }, { "date", string.Empty } };
				if (!P.Str(used, "date", string.Empty).StartsWith(today))
					used["count"] = 0;
				used["count"] = P.Int(used, "count") + 1;
				used["date"] = Reply.Time(DateTime.Now);
				r.Update("itemUsed", used);
			}
			gains.Wallet(name, -1);
			gains.Into(r);
			r["type"] = type;
			r.result["code"] = 1;
			return r;
		}
	}
}
