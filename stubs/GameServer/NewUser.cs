// Part of the game-server stand-in: a new player: the user row (start values from the config table and
// level 1 of userLevel), the starting heroes (config startCards) in team 1, the starting rewards (config
// startRewards: reward rows, e.g. tickets and equipment), his copies of the stage, chapter and shop-item
// rows (they carry his progress) and the starting base.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class NewUser
	{
		public const int TEAMS = 3;

		public static UserState Create(string name, string device)
		{
			UserState user = new UserState();
			user.userID = Store.NextId("user");
			user.secret = Guid.NewGuid().ToString("N");
			user.device = device;
			Store.Users[user.userID] = user;

			Dictionary<string, object> row = new Dictionary<string, object>();
			row["userID"] = user.userID;
			row["name"] = name;
			row["nickname"] = name;
			row["exp"] = 0;
			row["coin"] = (int)Rewards.Config("startCoin", 0);
			row["diamond"] = (int)Rewards.Config("startDiamond", 0);
			row["palPoint"] = 0;
			row["candy"] = 0;
			row["heroSlot"] = (int)Rewards.Config("startHeroSlot", 50);
			row["equipSlot"] = (int)Rewards.Config("startEquipSlot", 50);
			row["ingameBase"] = (int)Rewards.Config("startBase", 0);
			row["title"] = 0;
			row["passTutorial"] = 0;
			row["dailyGiftDate"] = string.Empty;
			row["giftDate"] = string.Empty;
			row["specialShopDate"] = string.Empty;
			row["items"] = new List<object>();
			row["ap"] = 0;
			Rewards.ApplyLevel(row, 1, true);
			Dictionary<string, object> next = DataSet.Find("userLevel", "level", 2);
			row["nextExp"] = next != null ? P.Int(next, "requireExp") : 0;
			user.Table("user").Add(row);

			foreach (string table in new string[] { "stage", "chapter", "shopItem" })
				foreach (Dictionary<string, object> data in DataSet.Table(table))
					user.Table(table).Add(DataSet.Copy(data));

			Dictionary<string, object> firstBase = DataSet.Find("base", "baseID", row["ingameBase"]);
			if (firstBase != null)
				user.Table("userBase").Add(DataSet.Copy(firstBase));

			// The starting heroes go through a reply whose sync is dropped: the login sends everything.
			Reply r = new Reply(new Session { userID = user.userID, User = user });
			List<object> members = new List<object>();
			int totalCost = 0;
			foreach (string id in Rewards.ConfigText("startCards", string.Empty).Split(','))
			{
				int cardID;
				if (!int.TryParse(id.Trim(), out cardID))
					continue;
				Dictionary<string, object> hero = Rewards.NewHero(r, cardID, 1);
				if (hero == null)
					continue;
				Dictionary<string, object> bagRow = user.Find("bag", "bagID", hero["bagID"]);
				bagRow["isNew"] = false;
				bagRow["hasTeam"] = true;
				totalCost += P.Int(bagRow, "cost");
				members.Add(new Dictionary<string, object> { { "teamID", 0 }, { "bagID", bagRow["bagID"] }, { "order", members.Count + 1 } });
			}
			List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>();
			foreach (string id in Rewards.ConfigText("startRewards", string.Empty).Split(','))
			{
				Dictionary<string, object> reward = DataSet.Find("reward", "rewardID", id.Trim());
				if (reward != null)
					rewards.Add(reward);
			}
			Meta.GiveAll(r, rewards, new Rewards.Gains());
			for (int no = 1; no <= TEAMS; no++)
			{
				int teamId = Store.NextId("team");
				List<object> list = new List<object>();
				if (no == 1)
				{
					foreach (object m in members)
						((Dictionary<string, object>)m)["teamID"] = teamId;
					list = members;
				}
				user.Table("team").Add(new Dictionary<string, object> { { "teamId", teamId }, { "teamNo", no }, { "totalCost", no == 1 ? totalCost : 0 }, { "members", list } });
			}
			return user;
		}
	}
}
