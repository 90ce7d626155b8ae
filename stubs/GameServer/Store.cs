// Part of the game-server stand-in: the state store. All in memory: the users (each with its tables,
// lists of rows keyed like the client's DB tables) and the id counters. Store.Lock guards all of it.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class Store
	{
		public static readonly object Lock = new object();
		public static readonly Dictionary<int, UserState> Users = new Dictionary<int, UserState>();
		static readonly Dictionary<string, int> counters = new Dictionary<string, int>();

		/// <summary>The key fields of each table's rows, as the client's DBStore.keys.</summary>
		public static readonly Dictionary<string, string[]> Keys = new Dictionary<string, string[]>
		{
			{ "gift", new string[] { "giftID" } },
			{ "bag", new string[] { "bagID" } },
			{ "equipBag", new string[] { "equipBagID" } },
			{ "card", new string[] { "cardID", "level" } },
			{ "userCardHistory", new string[] {  } },
			{ "equipment", new string[] { "equipmentID", "level" } },
			{ "userEquipmentHistory", new string[] {  } },
			{ "world", new string[] { "worldID" } },
			{ "chapter", new string[] { "chapterID" } },
			{ "stage", new string[] { "stageID" } },
			{ "base", new string[] { "baseID" } },
			{ "userBase", new string[] { "baseID" } },
			{ "shop", new string[] { "shopID" } },
			{ "shopItem", new string[] { "shopItemID" } },
			{ "userExplorer", new string[] { "chapterID" } },
			{ "explorerItem", new string[] { "explorerItemID" } },
			{ "userLoginReward", new string[] { "day" } },
			{ "reward", new string[] { "rewardID" } },
			{ "stageRank", new string[] { "stageRankID" } },
			{ "stageRankScore", new string[] { "stageRankScoreID" } },
			{ "stageRankReward", new string[] { "stageRankRewardID" } },
			{ "userStageRank", new string[] { "stageRankID" } },
			{ "userStageRankReward", new string[] { "stageRankRewardID" } },
			{ "message", new string[] { "messageID" } },
			{ "iap", new string[] { "iapPackageID" } },
			{ "stageMission", new string[] { "stageMissionID" } },
			{ "user", new string[] { "userID" } },
			{ "team", new string[] { "teamId" } },
			{ "friend", new string[] { "userID" } },
			{ "friendRequest", new string[] { "friendRequestID" } },
			{ "foreigner", new string[] { "userID" } },
			{ "partner", new string[] { "userID", "teamID" } },
			{ "gachaCategory", new string[] { "drawCatID" } },
			{ "gachaCard", new string[] { "drawCatID", "cardID" } },
			{ "mission", new string[] { "userMissionID" } },
			{ "missionHelp", new string[] { "userMissionID" } },
			{ "achievement", new string[] { "achievementID" } },
			{ "announcement", new string[] { "announcementID" } },
			{ "title", new string[] { "titleID" } },
			{ "userTitle", new string[] { "titleID" } },
			{ "exchange", new string[] { "exchangeID" } },
			{ "mysteryBag", new string[] { "mysteryBagID" } },
			{ "mysteryBagItem", new string[] { "mysteryBagItemID" } },
			{ "skill", new string[] { "skillID", "level" } },
			{ "evolution", new string[] { "cardID" } },
			{ "heroExp", new string[] { "rarity", "level" } },
			{ "userLevel", new string[] { "level" } },
			{ "heroSkillUp", new string[] { "bagID" } },
			{ "heroSkillUpRate", new string[] { "rarity", "levels" } },
			{ "equipmentUpgrade", new string[] { "equipmentID", "level" } },
			{ "equipmentFavourite", new string[] { "cardID", "equipmentID" } },
			{ "equipmentFuse", new string[] { "equipmentFuseID" } },
			{ "equipmentFuseItems", new string[] { "equipmentFuseItemsID" } },
			{ "stageObjective", new string[] { "stageObjectiveID" } },
			{ "stageMonsterDisplay", new string[] { "stageID", "monsterID" } },
			{ "stageDrop", new string[] { "stageDropID" } },
			{ "stageRestrict", new string[] { "stageRestrictID" } },
			{ "resource", new string[] { "resourceID" } },
			{ "iapReward", new string[] { "iapRewardID" } },
			{ "iapBonus", new string[] { "iapBonusID" } },
			{ "iapRecord", new string[] { "iapRecordID" } },
			{ "itemUsed", new string[] { "type" } },
			{ "config", new string[] { "key" } },
			{ "tutorial", new string[] { "id" } },
			{ "tutorialGroup", new string[] { "gid" } },
			{ "facebookInvite", new string[] { "fbID" } },
			{ "userAccount", new string[] { "userID" } },
			{ "friendBuff", new string[] { "fromUserID", "userID" } },
		};

		/// <summary>A fresh id for the rows of table (unique over all users).</summary>
		public static int NextId(string table)
		{
			int id;
			counters.TryGetValue(table, out id);
			id++;
			counters[table] = id;
			return id;
		}

		public static UserState Get(int userID)
		{
			UserState user;
			return Users.TryGetValue(userID, out user) ? user : null;
		}

		/// <summary>Whether two rows of table have the same key.</summary>
		public static bool SameKey(string table, Dictionary<string, object> a, Dictionary<string, object> b)
		{
			string[] keys;
			if (!Keys.TryGetValue(table, out keys) || keys.Length == 0)
				return ReferenceEquals(a, b);
			foreach (string k in keys)
			{
				if (!Equals(Norm(P.Get(a, k)), Norm(P.Get(b, k))))
					return false;
			}
			return true;
		}

		static object Norm(object v)
		{
			if (v is int || v is long || v is double || v is float)
				return Convert.ToDouble(v);
			return v;
		}
	}
}
