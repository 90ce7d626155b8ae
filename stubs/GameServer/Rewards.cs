// Part of the game-server stand-in: giving and spending (currencies, tickets, stamina, heroes, equipment,
// titles), player and hero exp with level-ups, computed from the data set. Other handlers (gifts,
// missions, shop, stage) use it:
//   Rewards.Give(r, type, value, level, gains)   type = Stage.RewardType number; gains collects the result lists
//   Rewards.Spend(r, currencyType, amount)       UserDefine.CurrencyType number; false when not enough
//   Rewards.NewHero(r, cardID, level) / Rewards.NewEquip(r, equipmentID, level)   new bag rows (inserted)
//   Rewards.AddUserExp(r, exp, gains) / Rewards.AddHeroExp(r, bagRow, exp, gains) / Rewards.HeroStats(row)
//   Rewards.Stamina(user) brings "ap" up to date (recovery) before it is read or spent.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class Rewards
	{
		// Stage.RewardType
		public const int NO = 0, COINS = 1, DIAMOND = 2, ENERGY = 3, HERO = 4, EQUIPMENT = 5, CANDY = 6, EXPLORERKEY = 7,
			MYSTERYBAG = 8, REBIRTH = 9, TIMESTICKET = 10, ENERGYTICKET = 11, BOMBTICKET = 12, HP = 13, SP = 14, SHIELD = 15, TITLE = 16;

		// UserDefine.CurrencyType
		public const int CUR_COIN = 1, CUR_DIAMOND = 2, CUR_PAL = 3, CUR_CANDY = 4, CUR_EXPLORER = 5, CUR_MYSTERY = 6, CUR_TIMES = 7;

		/// <summary>The result lists a giving request reports (ServerReturnResultData: wallets, cards, equipments, titles, bases, hero, user).</summary>
		public class Gains
		{
			public readonly List<object> wallets = new List<object>();
			public readonly List<object> cards = new List<object>();
			public readonly List<object> equipments = new List<object>();
			public readonly List<object> titles = new List<object>();
			public readonly List<object> bases = new List<object>();
			public readonly List<object> hero = new List<object>();
			public Dictionary<string, object> user;

			public void Wallet(string currency, int amount)
			{
				wallets.Add(new Dictionary<string, object> { { "currency", currency }, { "amount", amount } });
			}

			/// <summary>Writes the lists into the reply's result.</summary>
			public void Into(Reply r)
			{
				r.result["wallets"] = wallets;
				r.result["cards"] = cards;
				r.result["equipments"] = equipments;
				r.result["titles"] = titles;
				r.result["bases"] = bases;
				r.result["hero"] = hero;
				if (user != null)
					r.result["user"] = user;
			}
		}

		/// <summary>The item (ticket) name of a reward type in the user row's "items", or null.</summary>
		public static string ItemName(int type)
		{
			switch (type)
			{
				case EXPLORERKEY: return "explorerTicket";
				case MYSTERYBAG: return "mysteryTicket";
				case REBIRTH: return "rebirthTicket";
				case TIMESTICKET: return "timesTicket";
				case ENERGYTICKET: return "energyTicket";
				case BOMBTICKET: return "bombTicket";
				case HP: return "hpTicket";
				case SP: return "spTicket";
				case SHIELD: return "shieldTicket";
			}
			return null;
		}

		/// <summary>The user row field of a currency type, or null.</summary>
		public static string CurrencyField(int currencyType)
		{
			switch (currencyType)
			{
				case CUR_COIN: return "coin";
				case CUR_DIAMOND: return "diamond";
				case CUR_PAL: return "palPoint";
				case CUR_CANDY: return "candy";
				case CUR_EXPLORER: return "explorerTicket";
				case CUR_MYSTERY: return "mysteryTicket";
				case CUR_TIMES: return "timesTicket";
			}
			return null;
		}

		static Dictionary<string, object> ItemRow(Dictionary<string, object> user, string name, bool create)
		{
			List<object> items = P.Get(user, "items") as List<object>;
			if (items == null)
			{
				items = new List<object>();
				user["items"] = items;
			}
			foreach (object o in items)
			{
				Dictionary<string, object> row = (Dictionary<string, object>)o;
				if (P.Str(row, "name") == name)
					return row;
			}
			if (!create)
				return null;
			Dictionary<string, object> added = new Dictionary<string, object> { { "name", name }, { "count", 0 } };
			items.Add(added);
			return added;
		}

		/// <summary>How many of a currency or item (by name: "coin", "diamond", "timesTicket" ...) the player holds.</summary>
		public static int Amount(Dictionary<string, object> user, string name)
		{
			if (user.ContainsKey(name) && name != "items")
				return P.Int(user, name);
			Dictionary<string, object> item = ItemRow(user, name, false);
			return item == null ? 0 : P.Int(item, "count");
		}

		/// <summary>Adds (or with a negative delta takes) a currency or item by name.</summary>
		public static void AddAmount(Dictionary<string, object> user, string name, int delta)
		{
			if (name == "coin" || name == "diamond" || name == "palPoint" || name == "candy")
				user[name] = P.Int(user, name) + delta;
			else
			{
				Dictionary<string, object> item = ItemRow(user, name, true);
				item["count"] = P.Int(item, "count") + delta;
			}
		}

		/// <summary>Takes amount of a currency type (UserDefine.CurrencyType); false (nothing taken) when the player has less.</summary>
		public static bool Spend(Reply r, int currencyType, int amount)
		{
			string field = CurrencyField(currencyType);
			if (field == null)
				return amount <= 0;
			return SpendByName(r, field, amount);
		}

		/// <summary>Takes amount of a currency or item by name; false when the player has less.</summary>
		public static bool SpendByName(Reply r, string name, int amount)
		{
			Dictionary<string, object> user = r.UserRow();
			if (amount <= 0)
				return true;
			if (Amount(user, name) < amount)
				return false;
			AddAmount(user, name, -amount);
			r.Update("user", user);
			return true;
		}

		/// <summary>Gives a reward: type (Stage.RewardType), value (amount, or the card/equipment/title id), level.</summary>
		public static void Give(Reply r, int type, int value, int level, Gains gains)
		{
			Dictionary<string, object> user = r.UserRow();
			switch (type)
			{
				case COINS:
					AddAmount(user, "coin", value);
					gains.Wallet("coin", value);
					break;
				case DIAMOND:
					AddAmount(user, "diamond", value);
					gains.Wallet("diamond", value);
					break;
				case CANDY:
					AddAmount(user, "candy", value);
					gains.Wallet("candy", value);
					break;
				case ENERGY:
					Stamina(r.session.User);
					user["ap"] = P.Int(user, "ap") + value;
					gains.Wallet("currentStamina", value);
					break;
				case HERO:
					{
						Dictionary<string, object> hero = NewHero(r, value, Math.Max(1, level));
						if (hero != null)
							gains.cards.Add(new Dictionary<string, object> { { "bagID", hero["bagID"] }, { "cardID", value }, { "level", hero["level"] }, { "status", hero["status"] } });
						return;
					}
				case EQUIPMENT:
					{
						Dictionary<string, object> equip = NewEquip(r, value, Math.Max(1, level));
						if (equip != null)
							gains.equipments.Add(new Dictionary<string, object> { { "equipBagID", equip["equipBagID"] }, { "equipmentID", value }, { "level", equip["level"] } });
						return;
					}
				case TITLE:
					if (r.session.User.Find("userTitle", "titleID", value) == null)
					{
						Dictionary<string, object> title = DataSet.Find("title", "titleID", value);
						Dictionary<string, object> row = title != null ? DataSet.Copy(title) : new Dictionary<string, object> { { "titleID", value } };
						r.Insert("userTitle", row);
						gains.titles.Add(row);
					}
					return;
				default:
					{
						string item = ItemName(type);
						if (item == null)
							return;
						AddAmount(user, item, value);
						gains.Wallet(item, value);
						break;
					}
			}
			r.Update("user", user);
		}

		/// <summary>Brings the user row's stamina up to now: one point per energyRecoverPeriod seconds since updateDate, up to maxAp.</summary>
		public static void Stamina(UserState state)
		{
			Dictionary<string, object> user = state.Row;
			int period = Math.Max(1, (int)Config("energyRecoverPeriod", 300));
			DateTime now = DateTime.Now;
			DateTime since;
			if (!DateTime.TryParse(P.Str(user, "updateDate", string.Empty), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out since))
				since = now;
			int ap = P.Int(user, "ap");
			int maxAp = P.Int(user, "maxAp");
			if (ap >= maxAp)
			{
				user["updateDate"] = Reply.Time(now);
				return;
			}
			int points = (int)((now - since).TotalSeconds / period);
			if (points <= 0)
				return;
			if (ap + points >= maxAp)
			{
				user["ap"] = maxAp;
				user["updateDate"] = Reply.Time(now);
			}
			else
			{
				user["ap"] = ap + points;
				user["updateDate"] = Reply.Time(since.AddSeconds(points * (double)period));
			}
		}

		/// <summary>A number of the data set's config table.</summary>
		public static double Config(string key, double fallback)
		{
			Dictionary<string, object> row = DataSet.Find("config", "key", key);
			double v;
			return row != null && double.TryParse(P.Str(row, "value"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : fallback;
		}

		public static string ConfigText(string key, string fallback)
		{
			Dictionary<string, object> row = DataSet.Find("config", "key", key);
			return row != null ? P.Str(row, "value") : fallback;
		}

		/// <summary>The data row of a card (its level-1 row).</summary>
		public static Dictionary<string, object> Card(int cardID)
		{
			return DataSet.Find("card", "cardID", cardID);
		}

		/// <summary>A new hero of cardID at level in the player's bag (status "New" if the player never had the card); null for an unknown card.</summary>
		public static Dictionary<string, object> NewHero(Reply r, int cardID, int level)
		{
			Dictionary<string, object> card = Card(cardID);
			if (card == null)
				return null;
			UserState user = r.session.User;
			bool known = user.Plain("userCardHistory").Exists(x => P.ToInt(x) == cardID);
			Dictionary<string, object> row = DataSet.Copy(card);
			row["bagID"] = Store.NextId("bag");
			row["userID"] = user.userID;
			row["level"] = Math.Min(level, P.Int(card, "maxLevel", 1));
			row["exp"] = HeroExpAt(P.Int(card, "rarity"), P.Int(row, "level"));
			row["skillLevel"] = 1;
			row["boosted"] = 0;
			row["favourite"] = false;
			row["lock"] = false;
			row["hasTeam"] = false;
			row["isNew"] = true;
			row["getDate"] = Reply.Time(DateTime.Now);
			HeroStats(row);
			r.Insert("bag", row);
			if (!known)
				r.InsertPlain("userCardHistory", cardID);
			Dictionary<string, object> result = new Dictionary<string, object>(row);
			result["status"] = known ? "Old" : "New";
			return result;
		}

		/// <summary>Sets a bag row's hp/atk/def/rcv from its card, level and boosts.</summary>
		public static void HeroStats(Dictionary<string, object> row)
		{
			Dictionary<string, object> card = Card(P.Int(row, "cardID"));
			if (card == null)
				return;
			int up = P.Int(row, "level", 1) - 1;
			row["hp"] = P.Int(card, "hp") + up * P.Int(card, "hpUp") + P.Int(row, "boostHp");
			row["atk"] = P.Int(card, "atk") + up * P.Int(card, "atkUp") + P.Int(row, "boostAtk");
			row["def"] = P.Int(card, "def") + up * P.Int(card, "defUp") + P.Int(row, "boostDef");
			row["rcv"] = P.Int(card, "rcv") + up * P.Int(card, "rcvUp") + P.Int(row, "boostRcv");
			// The hero's skills (super, leader, passives) at its skill level, as the client's BagHeroes.skills.
			List<object> skills = new List<object>();
			List<int> ids = new List<int> { P.Int(card, "superskillID"), P.Int(card, "leaderskillID") };
			ids.AddRange(P.IntList(card, "passiveskillIDs"));
			foreach (int id in ids)
			{
				List<Dictionary<string, object>> levels = DataSet.Table("skill").FindAll(x => P.Int(x, "skillID") == id);
				Dictionary<string, object> skill = levels.Find(x => P.Int(x, "level") == P.Int(row, "skillLevel", 1)) ?? levels.Find(x => P.Int(x, "level") == 1);
				if (skill != null)
					skills.Add(DataSet.Copy(skill));
			}
			row["skills"] = skills;
		}

		/// <summary>The total exp a hero of rarity has at level (heroExp table).</summary>
		public static int HeroExpAt(int rarity, int level)
		{
			foreach (Dictionary<string, object> x in DataSet.Table("heroExp"))
				if (P.Int(x, "rarity") == rarity && P.Int(x, "level") == level)
					return P.Int(x, "exp");
			return 0;
		}

		/// <summary>Adds exp to a hero of the bag, levelling it up past each level's exp (heroExp table, up to maxLevel), as the client previews it; the change goes to sync and gains.hero.</summary>
		public static void AddHeroExp(Reply r, Dictionary<string, object> hero, int exp, Gains gains)
		{
			int rarity = P.Int(hero, "rarity");
			int maxLevel = P.Int(hero, "maxLevel", 1);
			int fromLevel = P.Int(hero, "level", 1);
			int fromExp = P.Int(hero, "exp");
			int total = fromExp + Math.Max(0, exp);
			int level = fromLevel;
			while (level < maxLevel && HeroExpAt(rarity, level + 1) > 0 && total > HeroExpAt(rarity, level + 1))
				level++;
			if (level >= maxLevel)
				total = Math.Min(total, Math.Max(fromExp, HeroExpAt(rarity, maxLevel)));
			hero["exp"] = total;
			hero["level"] = level;
			HeroStats(hero);
			r.Update("bag", hero);
			if (gains != null)
				gains.hero.Add(new Dictionary<string, object> { { "bagID", hero["bagID"] }, { "cardID", hero["cardID"] }, { "fromLevel", fromLevel }, { "toLevel", level }, { "fromExp", fromExp }, { "toExp", total } });
		}

		/// <summary>Adds player exp, levelling up by the userLevel table (a level-up refills stamina and raises maxAp, cost, friendSlot).</summary>
		public static void AddUserExp(Reply r, int exp, Gains gains)
		{
			Dictionary<string, object> user = r.UserRow();
			int fromLevel = P.Int(user, "level", 1);
			int fromExp = P.Int(user, "exp");
			int total = fromExp + Math.Max(0, exp);
			int level = fromLevel;
			Dictionary<string, object> next;
			while ((next = DataSet.Find("userLevel", "level", level + 1)) != null && total >= P.Int(next, "requireExp"))
				level++;
			user["exp"] = total;
			if (level != fromLevel)
				ApplyLevel(user, level, true);
			next = DataSet.Find("userLevel", "level", level + 1);
			user["nextExp"] = next != null ? P.Int(next, "requireExp") : total;
			r.Update("user", user);
			if (gains != null)
			{
				gains.user = new Dictionary<string, object> { { "fromLevel", fromLevel }, { "toLevel", level }, { "fromExp", fromExp }, { "toExp", total } };
				if (exp > 0)
					gains.Wallet("exp", exp);
			}
		}

		/// <summary>Sets the level and the values of the userLevel row (refilling stamina when refill).</summary>
		public static void ApplyLevel(Dictionary<string, object> user, int level, bool refill)
		{
			Dictionary<string, object> lv = DataSet.Find("userLevel", "level", level);
			user["level"] = level;
			if (lv == null)
				return;
			user["maxAp"] = P.Int(lv, "maxAp");
			user["cost"] = P.Int(lv, "cost");
			user["friendSlot"] = P.Int(lv, "friendSlot");
			if (refill)
			{
				user["ap"] = Math.Max(P.Int(user, "ap"), P.Int(lv, "maxAp"));
				user["updateDate"] = Reply.Time(DateTime.Now);
			}
		}

		/// <summary>A new equipment (data table "equipment", key equipmentID + level) in the player's equipBag; null if unknown.</summary>
		public static Dictionary<string, object> NewEquip(Reply r, int equipmentID, int level)
		{
			Dictionary<string, object> data = null;
			foreach (Dictionary<string, object> x in DataSet.Table("equipment"))
				if (P.Int(x, "equipmentID") == equipmentID && (data == null || P.Int(x, "level") == level))
					data = x;
			if (data == null)
				return null;
			Dictionary<string, object> row = DataSet.Copy(data);
			row["equipBagID"] = Store.NextId("equipBag");
			row["userID"] = r.session.userID;
			row["favourite"] = false;
			row["isEquipped"] = false;
			row["cards"] = new List<object>();
			row["isNew"] = true;
			row["getDate"] = Reply.Time(DateTime.Now);
			r.Insert("equipBag", row);
			return row;
		}
	}
}
