// Part of the game-server stand-in: the equipment requests (path "equip"): upgrade (the fuse plan: each
// target takes one material of the same equipment and level, or a wild card, and goes up a level for the
// equipmentUpgrade money), fuse (merge by an equipmentFuse recipe), favourite and sell.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class EquipHandlers
	{
		public static void Register()
		{
			Handlers.Register("equip", "upgrade", Upgrade);
			Handlers.Register("equip", "fuse", Fuse);
			Handlers.Register("equip", "favourite", (s, param) => Meta.SetFavourites(s, param, "equipBag", "equipBagID", "equipment"));
			Handlers.Register("equip", "sell", Sell);
		}

		static Reply Upgrade(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			List<object> plan = P.List(param, "upgradeList");
			if (plan.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "empty upgrade list");
			// The whole plan is checked first on the levels it would reach, then carried out.
			Dictionary<int, int> levels = new Dictionary<int, int>();
			HashSet<int> used = new HashSet<int>();
			List<int[]> steps = new List<int[]>();
			int cost = 0;
			foreach (object o in plan)
			{
				Dictionary<string, object> step = o as Dictionary<string, object>;
				int targetID = P.Int(step, "equipBagID");
				Dictionary<string, object> target = Meta.Equip(u, targetID);
				if (target == null || used.Contains(targetID))
					return Reply.Error(ErrorCode.CLIENT, "unknown equipment " + targetID);
				int level;
				if (!levels.TryGetValue(targetID, out level))
					level = P.Int(target, "level", 1);
				foreach (int materialID in P.IntList(step, "list", "equipBagID"))
				{
					Dictionary<string, object> material = Meta.Equip(u, materialID);
					if (material == null || materialID == targetID || used.Contains(materialID))
						return Reply.Error(ErrorCode.CLIENT, "unknown equipment " + materialID);
					if (!Meta.Disposable(material))
						return Reply.Error(ErrorCode.CLIENT, "equipment " + materialID + " is worn or favourite");
					int materialLevel;
					if (!levels.TryGetValue(materialID, out materialLevel))
						materialLevel = P.Int(material, "level", 1);
					bool match = P.Bool(material, "isWildCard") || (P.Int(material, "equipmentID") == P.Int(target, "equipmentID") && materialLevel == level);
					if (!match)
						return Reply.Error(ErrorCode.CLIENT, "equipment " + materialID + " does not match " + targetID);
					if (level >= P.Int(target, "maxLevel", 1))
						return Reply.Error(ErrorCode.CLIENT, "equipment " + targetID + " is at max level");
					Dictionary<string, object> upgrade = FindUpgrade(P.Int(target, "equipmentID"), level + 1);
					if (upgrade == null)
						return Reply.Error(ErrorCode.CLIENT, "equipment " + targetID + " cannot be upgraded");
					cost += P.Int(upgrade, "money");
					used.Add(materialID);
					level++;
					steps.Add(new int[] { targetID, materialID });
				}
				levels[targetID] = level;
			}
			if (steps.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "no material");
			Reply r = new Reply(s);
			if (!Meta.PayCoins(r, cost))
				return Reply.Error(ErrorCode.CLIENT, "not enough coins");
			int lastTarget = 0, fromLevel = 0, toLevel = 0;
			foreach (int[] step in steps)
			{
				Dictionary<string, object> target = Meta.Equip(u, step[0]);
				Dictionary<string, object> material = Meta.Equip(u, step[1]);
				if (step[0] != lastTarget)
					fromLevel = P.Int(target, "level", 1);
				Dictionary<string, object> up = Meta.EquipAs(target, P.Int(target, "equipmentID"), P.Int(target, "level", 1) + 1);
				if (up == null)
				{
					up = target;
					Meta.Add(up, "level", 1);
				}
				r.Update("equipBag", up);
				r.Delete("equipBag", material);
				lastTarget = step[0];
				toLevel = P.Int(up, "level");
			}
			r.result["progressType"] = 1;
			r.result["equipBagID"] = lastTarget;
			r.result["fromLevel"] = fromLevel;
			r.result["toLevel"] = toLevel;
			return r;
		}

		static Dictionary<string, object> FindUpgrade(int equipmentID, int level)
		{
			foreach (Dictionary<string, object> row in DataSet.FindAll("equipmentUpgrade", "equipmentID", equipmentID))
			{
				if (P.Int(row, "level") == level)
					return row;
			}
			return null;
		}

		/// <summary>
		/// Merge: the main equipment (the recipe's equipment at its level) and the materials (exactly the
		/// recipe's equipmentFuseItems, one for each row) become the recipe's toEquipmentID at toLevel, for its money.
		/// </summary>
		static Reply Fuse(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int fuseID = P.Int(param, "equipmentFuseID");
			Dictionary<string, object> fuse = DataSet.Find("equipmentFuse", "equipmentFuseID", fuseID);
			if (fuse == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown recipe " + fuseID);
			int mainID = P.Int(param, "equipBagID");
			Dictionary<string, object> main = Meta.Equip(u, mainID);
			if (main == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown equipment " + mainID);
			if (P.Int(main, "equipmentID") != P.Int(fuse, "equipmentID") || P.Int(main, "level", 1) < P.Int(fuse, "level", 1))
				return Reply.Error(ErrorCode.CLIENT, "the main equipment does not fit the recipe");
			List<int> ids = Meta.Distinct(P.IntList(param, "list", "equipBagID"));
			if (ids == null || ids.Contains(mainID))
				return Reply.Error(ErrorCode.CLIENT, "an equipment is listed twice");
			List<Dictionary<string, object>> materials = new List<Dictionary<string, object>>();
			foreach (int id in ids)
			{
				Dictionary<string, object> m = Meta.Equip(u, id);
				if (m == null)
					return Reply.Error(ErrorCode.CLIENT, "unknown equipment " + id);
				if (!Meta.Disposable(m))
					return Reply.Error(ErrorCode.CLIENT, "equipment " + id + " is worn or favourite");
				materials.Add(m);
			}
			// Each recipe item (row) takes one material of its equipment at its level or above.
			List<Dictionary<string, object>> left = new List<Dictionary<string, object>>(materials);
			foreach (Dictionary<string, object> item in DataSet.FindAll("equipmentFuseItems", "equipmentFuseID", fuseID))
			{
				Dictionary<string, object> found = left.Find(m => P.Int(m, "equipmentID") == P.Int(item, "equipmentID") && P.Int(m, "level", 1) >= P.Int(item, "level", 1));
				if (found == null)
					return Reply.Error(ErrorCode.CLIENT, "the materials do not match the recipe");
				left.Remove(found);
			}
			if (left.Count > 0)
				return Reply.Error(ErrorCode.CLIENT, "the materials do not match the recipe");
			int toEquipmentID = P.Int(fuse, "toEquipmentID");
			Dictionary<string, object> result = Meta.EquipAs(main, toEquipmentID, P.Int(fuse, "toLevel", 1));
			if (result == null)
				return Reply.Error(ErrorCode.PROCESSING, "unknown equipment " + toEquipmentID);
			Reply r = new Reply(s);
			if (!Meta.PayCoins(r, P.Int(fuse, "money")))
				return Reply.Error(ErrorCode.CLIENT, "not enough coins");
			foreach (Dictionary<string, object> m in materials)
				r.Delete("equipBag", m);
			r.Update("equipBag", result);
			r.result["progressType"] = 1;
			r.result["equipBagID"] = mainID;
			r.result["fromLevel"] = P.Int(main, "level", 1);
			r.result["toLevel"] = P.Int(result, "level", 1);
			return r;
		}

		static Reply Sell(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			List<int> ids = Meta.Distinct(P.IntList(param, "list", "equipBagID"));
			if (ids == null || ids.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "nothing to sell");
			List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
			foreach (int id in ids)
			{
				Dictionary<string, object> equip = Meta.Equip(u, id);
				if (equip == null)
					return Reply.Error(ErrorCode.CLIENT, "unknown equipment " + id);
				if (!Meta.Disposable(equip))
					return Reply.Error(ErrorCode.CLIENT, "equipment " + id + " is worn or favourite");
				items.Add(equip);
			}
			Reply r = new Reply(s);
			int gain = 0;
			foreach (Dictionary<string, object> equip in items)
			{
				gain += Math.Max(0, P.Int(equip, "sellPrice"));
				r.Delete("equipBag", equip);
			}
			Dictionary<string, object> user = r.UserRow();
			Meta.Add(user, "coin", gain);
			r.Update("user", user);
			r.result["moneyGain"] = gain;
			return r;
		}
	}
}
