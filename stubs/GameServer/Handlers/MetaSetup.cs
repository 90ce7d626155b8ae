// Part of the game-server stand-in: the player's own meta-game tables, made from the data set on his
// first full sync and kept up to date: missions (Data/missionList.json), achievements
// (achievementList.json, progress computed from the state), login rewards (loginRewardList.json),
// expeditions (explorerList.json) and the welcome gifts (giftList.json). Added to FullSync as a part.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class MetaSetup
	{
		/// <summary>The FullSync part: makes sure the tables exist and sends them whole.</summary>
		public static void Fill(Reply r)
		{
			UserState u = r.session.User;
			if (u == null)
				return;
			Ensure(u);
			foreach (string table in new string[] { "mission", "achievement", "userLoginReward", "userExplorer", "gift" })
				r.Replace(table, u.Table(table));
		}

		/// <summary>Creates the player's meta tables once, and brings the day-bound ones (free expedition, login cycle) and the achievement progress up to date.</summary>
		public static void Ensure(UserState u)
		{
			if (!u.memo.ContainsKey("metaSetup"))
			{
				u.memo["metaSetup"] = true;
				foreach (Dictionary<string, object> data in DataSet.Table("missionList"))
				{
					Dictionary<string, object> row = DataSet.Copy(data);
					row["userMissionID"] = Store.NextId("mission");
					row["currentValue"] = 0;
					row["completed"] = false;
					row["collected"] = false;
					row["askHelp"] = false;
					u.Table("mission").Add(row);
				}
				foreach (Dictionary<string, object> data in DataSet.Table("achievementList"))
				{
					Dictionary<string, object> row = DataSet.Copy(data);
					row["currentValue"] = 0;
					row["completed"] = false;
					row["collected"] = false;
					u.Table("achievement").Add(row);
				}
				foreach (Dictionary<string, object> data in DataSet.Table("loginRewardList"))
				{
					Dictionary<string, object> row = DataSet.Copy(data);
					row["collected"] = false;
					u.Table("userLoginReward").Add(row);
				}
				foreach (Dictionary<string, object> data in DataSet.Table("explorerList"))
				{
					Dictionary<string, object> row = DataSet.Copy(data);
					row["active"] = false;
					row["free"] = true;
					row["startDate"] = string.Empty;
					row["endDate"] = string.Empty;
					u.Table("userExplorer").Add(row);
				}
				foreach (Dictionary<string, object> data in DataSet.Table("giftList"))
				{
					Dictionary<string, object> row = DataSet.Copy(data);
					row["giftID"] = Store.NextId("gift");
					row["userID"] = u.userID;
					row["createDate"] = Meta.Time(Meta.Now);
					row["expireDate"] = Meta.Time(Meta.Now.AddDays(P.Int(data, "days", 30)));
					row.Remove("days");
					u.Table("gift").Add(row);
				}
				u.memo["explorerFreeDate"] = Meta.Now.Date;
			}
			// One free expedition a day.
			if (!(u.memo["explorerFreeDate"] is DateTime) || (DateTime)u.memo["explorerFreeDate"] != Meta.Now.Date)
			{
				u.memo["explorerFreeDate"] = Meta.Now.Date;
				foreach (Dictionary<string, object> row in u.Table("userExplorer"))
					row["free"] = true;
			}
			// A finished login-reward cycle starts again on a new day.
			List<Dictionary<string, object>> days = u.Table("userLoginReward");
			if (days.Count > 0 && days.TrueForAll(x => P.Bool(x, "collected")) && !CollectedToday(u))
			{
				foreach (Dictionary<string, object> row in days)
					row["collected"] = false;
			}
			foreach (Dictionary<string, object> row in u.Table("achievement"))
				Progress(u, row);
		}

		public static bool CollectedToday(UserState u)
		{
			object date;
			return u.memo.TryGetValue("loginRewardDate", out date) && date is DateTime && (DateTime)date == Meta.Now.Date;
		}

		/// <summary>
		/// An achievement's progress from the state, by its "kind": level (player level), heroes (heroes
		/// in the bag), equipments, friends, cards (different cards ever owned), coins. Returns whether it changed.
		/// </summary>
		public static bool Progress(UserState u, Dictionary<string, object> row)
		{
			if (P.Bool(row, "collected"))
				return false;
			int value;
			switch (P.Str(row, "kind", string.Empty))
			{
				case "level": value = P.Int(u.Row, "level", 1); break;
				case "heroes": value = u.Table("bag").Count; break;
				case "equipments": value = u.Table("equipBag").Count; break;
				case "friends": value = u.Table("friend").Count; break;
				case "cards": value = u.Plain("userCardHistory").Count; break;
				case "coins": value = P.Int(u.Row, "coin"); break;
				default: return false;
			}
			value = Math.Min(value, P.Int(row, "value"));
			bool completed = value >= P.Int(row, "value");
			if (value == P.Int(row, "currentValue") && completed == P.Bool(row, "completed"))
				return false;
			row["currentValue"] = value;
			row["completed"] = completed;
			return true;
		}
	}
}
