// Part of the game-server stand-in: helpers of the meta-game handlers (Meta*.cs): times, reward lists
// (read, give with Rewards, draw by rate, bag room), hero and equipment rows built from the data set,
// team membership, and how another player is shown to the player (friend rows, also used by Sync).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public static class Meta
	{
		// Fields of a bag row that belong to the player's hero, not to its card (kept when the card or level changes).
		static readonly string[] heroOwnFields = { "bagID", "userID", "exp", "boostHp", "boostAtk", "boostDef", "boostRcv", "boosted", "boostedHp", "boostedAtk", "boostedDef", "boostedRcv", "breaked", "skillLevel", "favourite", "lock", "hasTeam", "isNew", "teamIDs", "getDate" };
		// Fields of an equipment bag row that belong to the player's item, not to the equipment data.
		static readonly string[] equipOwnFields = { "equipBagID", "userID", "favourite", "isEquipped", "teamOrder", "getDate", "cards", "isNew" };

		public const int RACE_EXP = 7, RACE_EVO = 8, RACE_STA = 9, RACE_GOLD = 10;

		public static DateTime Now { get { return DateTime.Now; } }

		public static string Time(DateTime time)
		{
			return Reply.Time(time);
		}

		/// <summary>A time field as Reply.Time writes it ("yyyy-MM-dd HH:mm:ss", local); MinValue when empty.</summary>
		public static DateTime ReadTime(Dictionary<string, object> row, string key)
		{
			DateTime t;
			string s = P.Str(row, key, string.Empty);
			if (DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
				return t;
			return DateTime.MinValue;
		}

		public static void Add(Dictionary<string, object> row, string key, int delta)
		{
			row[key] = P.Int(row, key) + delta;
		}

		public static bool PayCoins(Reply r, int amount)
		{
			return Rewards.Spend(r, Rewards.CUR_COIN, amount);
		}

		#region Rewards

		static readonly Random random = new Random();

		public static int Roll(int max)
		{
			lock (random)
				return random.Next(max);
		}

		public static double Roll()
		{
			lock (random)
				return random.NextDouble();
		}

		/// <summary>A reward as written in the data set (RewardSyncData, GiftData ...): type, value, amount (default 1), level (or parameter.level, default 1).</summary>
		public static void ReadReward(Dictionary<string, object> reward, out int type, out int value, out int amount, out int level)
		{
			type = P.Int(reward, "type");
			value = P.Int(reward, "value");
			amount = Math.Max(1, P.Int(reward, "amount", 1));
			level = P.Int(reward, "level", 0);
			Dictionary<string, object> parameter = P.Dict(reward, "parameter");
			if (level == 0 && parameter != null)
				level = P.Int(parameter, "level", 0);
			if (level == 0)
				level = 1;
		}

		/// <summary>Gives rewards times over: a currency or ticket value * amount, a hero or equipment (value = its id) amount of them.</summary>
		public static void GiveAll(Reply r, IEnumerable<Dictionary<string, object>> rewards, Rewards.Gains gains, int times = 1)
		{
			foreach (Dictionary<string, object> reward in rewards)
			{
				int type, value, amount, level;
				ReadReward(reward, out type, out value, out amount, out level);
				if (type == Rewards.HERO || type == Rewards.EQUIPMENT || type == Rewards.TITLE)
				{
					for (int i = 0; i < amount * times; i++)
						Rewards.Give(r, type, value, level, gains);
				}
				else
					Rewards.Give(r, type, value * amount * times, level, gains);
			}
		}

		/// <summary>Whether the bags have room for the rewards (each hero and equipment takes a slot).</summary>
		public static bool Fits(UserState u, IEnumerable<Dictionary<string, object>> rewards, int times = 1)
		{
			int heroes = 0, equips = 0;
			foreach (Dictionary<string, object> reward in rewards)
			{
				int type, value, amount, level;
				ReadReward(reward, out type, out value, out amount, out level);
				if (type == Rewards.HERO)
					heroes += amount * times;
				else if (type == Rewards.EQUIPMENT)
					equips += amount * times;
			}
			Dictionary<string, object> user = u.Row;
			return (heroes == 0 || u.Table("bag").Count + heroes <= P.Int(user, "heroSlot"))
				&& (equips == 0 || u.Table("equipBag").Count + equips <= P.Int(user, "equipSlot"));
		}

		/// <summary>One row drawn from rows weighted by their "rate" field (null when there are none).</summary>
		public static Dictionary<string, object> Draw(List<Dictionary<string, object>> rows)
		{
			double total = 0;
			foreach (Dictionary<string, object> row in rows)
				total += Math.Max(0, P.Double(row, "rate", 1));
			if (rows.Count == 0 || total <= 0)
				return null;
			double roll = Roll() * total;
			foreach (Dictionary<string, object> row in rows)
			{
				roll -= Math.Max(0, P.Double(row, "rate", 1));
				if (roll < 0)
					return row;
			}
			return rows[rows.Count - 1];
		}

		/// <summary>The rewards of a row: its "reward" list (RewardSyncData rows), or the row itself when it carries a type.</summary>
		public static List<Dictionary<string, object>> RewardsOf(Dictionary<string, object> row)
		{
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			foreach (object o in P.List(row, "reward"))
			{
				Dictionary<string, object> d = o as Dictionary<string, object>;
				if (d != null)
					list.Add(d);
			}
			if (list.Count == 0 && P.Int(row, "type") != 0)
				list.Add(row);
			return list;
		}

		#endregion

		#region Heroes and equipment

		/// <summary>The equipment data row at a level: its row at that level, or the closest below set to it (as the client's DB reads it).</summary>
		public static Dictionary<string, object> EquipAt(int equipmentID, int level)
		{
			Dictionary<string, object> best = null;
			foreach (Dictionary<string, object> row in DataSet.FindAll("equipment", "equipmentID", equipmentID))
			{
				int l = P.Int(row, "level", 1);
				if (l <= level && (best == null || l > P.Int(best, "level", 1)))
					best = row;
			}
			if (best == null)
				return null;
			Dictionary<string, object> copy = DataSet.Copy(best);
			int min = P.Int(best, "minLevel", 1);
			copy["level"] = Math.Max(min, Math.Min(level, Math.Max(min, P.Int(best, "maxLevel", 1))));
			return copy;
		}

		/// <summary>
		/// The bag row of a hero that became cardID at level: the card's data with the hero's own fields
		/// (bag id, exp, boosts, breaks, skill level, favourite ...) kept, stats for the level. Null for an unknown card.
		/// </summary>
		public static Dictionary<string, object> HeroAs(Dictionary<string, object> hero, int cardID, int level)
		{
			Dictionary<string, object> card = Rewards.Card(cardID);
			if (card == null)
				return null;
			Dictionary<string, object> row = DataSet.Copy(card);
			foreach (string key in heroOwnFields)
			{
				if (hero.ContainsKey(key))
					row[key] = hero[key];
			}
			row["level"] = Math.Max(1, Math.Min(level, P.Int(card, "maxLevel", 1)));
			Rewards.HeroStats(row);
			return row;
		}

		/// <summary>The equipment bag row of an item that became equipmentID at level, keeping the item's own fields.</summary>
		public static Dictionary<string, object> EquipAs(Dictionary<string, object> equip, int equipmentID, int level)
		{
			Dictionary<string, object> row = EquipAt(equipmentID, level);
			if (row == null)
				return null;
			foreach (string key in equipOwnFields)
			{
				if (equip.ContainsKey(key))
					row[key] = equip[key];
			}
			return row;
		}

		/// <summary>
		/// The list (of key ids) is the whole favourite set of a table (bag, equipBag): those listed become
		/// favourite, the others not.
		/// </summary>
		public static Reply SetFavourites(Session s, Dictionary<string, object> param, string table, string key, string what)
		{
			UserState u = s.User;
			List<int> ids = P.IntList(param, "list", key);
			foreach (int id in ids)
			{
				if (id == 0 || u.Find(table, key, id) == null)
					return Reply.Error(ErrorCode.CLIENT, "unknown " + what + " " + id);
			}
			Reply r = new Reply(s);
			foreach (Dictionary<string, object> row in u.Table(table).ToArray())
			{
				bool favourite = ids.Contains(P.Int(row, key));
				if (P.Bool(row, "favourite") != favourite)
				{
					row["favourite"] = favourite;
					r.Update(table, row);
				}
			}
			r.result["code"] = 0;
			return r;
		}

		public static Dictionary<string, object> Hero(UserState u, int bagID)
		{
			return bagID == 0 ? null : u.Find("bag", "bagID", bagID);
		}

		public static Dictionary<string, object> Equip(UserState u, int equipBagID)
		{
			return equipBagID == 0 ? null : u.Find("equipBag", "equipBagID", equipBagID);
		}

		/// <summary>Whether the hero is a member of one of the player's teams.</summary>
		public static bool InTeam(UserState u, int bagID)
		{
			foreach (Dictionary<string, object> team in u.Table("team"))
			{
				foreach (object o in P.List(team, "members"))
				{
					Dictionary<string, object> m = o as Dictionary<string, object>;
					if (m != null && P.Int(m, "bagID") == bagID)
						return true;
				}
			}
			return false;
		}

		/// <summary>Whether the hero may be used up (sold, fed, given away): not favourite, locked or in a team.</summary>
		public static bool Disposable(UserState u, Dictionary<string, object> hero)
		{
			return !P.Bool(hero, "favourite") && !P.Bool(hero, "lock") && !InTeam(u, P.Int(hero, "bagID"));
		}

		/// <summary>Whether the equipment may be used up: not favourite and worn by no hero.</summary>
		public static bool Disposable(Dictionary<string, object> equip)
		{
			return !P.Bool(equip, "favourite") && P.List(equip, "cards").Count == 0;
		}

		/// <summary>
		/// Removes a hero from the player's bag: its row goes, and the equipment it wore is taken off.
		/// </summary>
		public static void RemoveHero(Reply r, UserState u, Dictionary<string, object> hero)
		{
			int bagID = P.Int(hero, "bagID");
			foreach (Dictionary<string, object> equip in u.Table("equipBag").ToArray())
			{
				List<int> cards = P.IntList(equip, "cards");
				if (cards.Remove(bagID))
				{
					equip["cards"] = ToObjects(cards);
					equip["isEquipped"] = cards.Count > 0;
					r.Update("equipBag", equip);
				}
			}
			foreach (Dictionary<string, object> row in u.Table("heroSkillUp").ToArray())
			{
				if (P.Int(row, "bagID") == bagID)
					r.Delete("heroSkillUp", row);
			}
			r.Delete("bag", hero);
		}

		public static List<object> ToObjects(List<int> ids)
		{
			List<object> list = new List<object>();
			foreach (int id in ids)
				list.Add(id);
			return list;
		}

		/// <summary>The ids of a request list, refused (null) when one is repeated.</summary>
		public static List<int> Distinct(List<int> ids)
		{
			HashSet<int> seen = new HashSet<int>();
			foreach (int id in ids)
			{
				if (!seen.Add(id))
					return null;
			}
			return ids;
		}

		#endregion

		#region Other players

		/// <summary>The team another player shows to others: the one set as leader team, else his first team.</summary>
		public static Dictionary<string, object> LeaderTeam(UserState u)
		{
			object id;
			if (u.memo.TryGetValue("leaderTeamID", out id))
			{
				Dictionary<string, object> team = u.Find("team", "teamId", id);
				if (team != null)
					return team;
			}
			List<Dictionary<string, object>> teams = u.Table("team");
			Dictionary<string, object> first = null;
			foreach (Dictionary<string, object> team in teams)
			{
				if (first == null || P.Int(team, "teamNo") < P.Int(first, "teamNo"))
					first = team;
			}
			return first;
		}

		/// <summary>The leader hero (order 0 of the leader team) of a player, or his first hero; null when he has none.</summary>
		public static Dictionary<string, object> LeaderCard(UserState u)
		{
			Dictionary<string, object> team = LeaderTeam(u);
			if (team != null)
			{
				Dictionary<string, object> leader = null;
				foreach (object o in P.List(team, "members"))
				{
					Dictionary<string, object> m = o as Dictionary<string, object>;
					if (m != null && (leader == null || P.Int(m, "order") < P.Int(leader, "order")))
						leader = m;
				}
				if (leader != null)
				{
					Dictionary<string, object> hero = Hero(u, P.Int(leader, "bagID"));
					if (hero != null)
						return hero;
				}
			}
			List<Dictionary<string, object>> bag = u.Table("bag");
			return bag.Count > 0 ? bag[0] : null;
		}

		/// <summary>Another player as a friend row (FriendData) of the player's lists.</summary>
		public static Dictionary<string, object> FriendRow(UserState other, bool isFriend)
		{
			Dictionary<string, object> user = other.Row ?? new Dictionary<string, object>();
			Dictionary<string, object> team = LeaderTeam(other);
			Dictionary<string, object> row = new Dictionary<string, object>();
			row["userID"] = other.userID;
			row["name"] = P.Str(user, "name", string.Empty);
			row["level"] = P.Int(user, "level", 1);
			row["teamID"] = team == null ? 0 : P.Int(team, "teamId");
			row["isFriend"] = isFriend;
			row["lastLoginDate"] = other.memo.ContainsKey("lastLoginDate") ? other.memo["lastLoginDate"] : P.Str(user, "updateDate", string.Empty);
			Dictionary<string, object> card = LeaderCard(other);
			if (card != null)
				row["card"] = card;
			return row;
		}

		#endregion
	}
}
