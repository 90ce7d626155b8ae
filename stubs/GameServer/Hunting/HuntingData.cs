// Part of the game-server stand-in: the hunting data. The hunting bosses are the rows of
// Data/hunting.json (stageID, dailyRooms, turnSeconds, openHours, param {HunterPortal, Boss}); the
// stage itself and its rewards are the HTTP stage start/end (Handlers/Stage.cs, called with the
// player's token), and the players' names, teams and heroes come from their state in Store.
using System;
using System.Collections.Generic;
using MiniJSON;

namespace GameServer
{
	public static class HuntingData
	{
		public static long UnixNow()
		{
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		public static Dictionary<string, object> Boss(int stageID)
		{
			return DataSet.Find("hunting", "stageID", stageID);
		}

		/// <summary>
		/// The open period of a boss today (unix seconds): the stage's own start/end dates when it
		/// has them, else the boss's daily open hours (openHours [from, to], UTC; whole day by default).
		/// </summary>
		public static void Period(Dictionary<string, object> boss, out long start, out long end)
		{
			Dictionary<string, object> stage = DataSet.Find("stage", "stageID", P.Int(boss, "stageID"));
			DateTime from, to;
			if (stage != null && DateTime.TryParse(P.Str(stage, "startDate", ""), out from) && DateTime.TryParse(P.Str(stage, "endDate", ""), out to))
			{
				start = ToUnix(from.ToUniversalTime());
				end = ToUnix(to.ToUniversalTime());
				return;
			}
			List<int> hours = P.IntList(boss, "openHours");
			DateTime day = DateTime.UtcNow.Date;
			start = ToUnix(day.AddHours(hours.Count > 0 ? hours[0] : 0));
			end = ToUnix(day.AddHours(hours.Count > 1 ? hours[1] : 24));
		}

		static long ToUnix(DateTime utc)
		{
			return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		/// <summary>The bosses open now (of stages the data set has), as DistrictInfo.HuntingBoss rows.</summary>
		public static List<object> OpenBosses()
		{
			List<object> list = new List<object>();
			long now = UnixNow();
			foreach (Dictionary<string, object> boss in DataSet.Table("hunting"))
			{
				if (DataSet.Find("stage", "stageID", P.Int(boss, "stageID")) == null)
					continue;
				long start, end;
				Period(boss, out start, out end);
				if (now >= start && now < end)
					list.Add(new Dictionary<string, object> { { "stageID", P.Int(boss, "stageID") }, { "startTime", start }, { "endTime", end } });
			}
			return list;
		}

		public static bool IsOpen(int stageID)
		{
			foreach (object o in OpenBosses())
				if (P.Int((Dictionary<string, object>)o, "stageID") == stageID)
					return true;
			return false;
		}

		/// <summary>
		/// Starts the boss stage for a player as the HTTP stage start does (stamina, the stage's
		/// battle data with the player's heroes, the play kept for the stage end), with the
		/// player's own token. Returns the battle data, or null with the refusal in error.
		/// </summary>
		public static Dictionary<string, object> Start(HuntingPlayer player, int stageID, int teamID, out string error)
		{
			Dictionary<string, object> param = new Dictionary<string, object> { { "action", "start" }, { "stageID", stageID }, { "teamID", teamID } };
			Dictionary<string, object> reply = Json.Deserialize(Handlers.Dispatch("stage", player.token, param).ToJson()) as Dictionary<string, object>;
			Dictionary<string, object> err = P.Dict(reply, "error");
			if (err != null)
			{
				error = P.Str(err, "message", "cannot start");
				return null;
			}
			error = null;
			Dictionary<string, object> data = P.Dict(reply, "result");
			Dictionary<string, object> stage = P.Dict(data, "stage");
			Dictionary<string, object> boss = Boss(stageID);
			Dictionary<string, object> bossParam = boss != null ? P.Dict(boss, "param") : null;
			if (stage != null && bossParam != null && string.IsNullOrEmpty(P.Str(stage, "param", "")))
				stage["param"] = Json.Serialize(bossParam);
			return data;
		}

		/// <summary>
		/// Ends the player's play of the stage as the HTTP stage end does (rewards, progress);
		/// returns the whole reply (result, sync) for the "result" message.
		/// </summary>
		public static Dictionary<string, object> End(HuntingPlayer player, Dictionary<string, object> param)
		{
			Dictionary<string, object> p = new Dictionary<string, object>(param);
			p["action"] = "end";
			return Json.Deserialize(Handlers.Dispatch("stage", player.token, p).ToJson()) as Dictionary<string, object>;
		}

		/// <summary>Uses up one battle item of the player as the HTTP item use does; returns its reply (sync or error).</summary>
		public static Dictionary<string, object> UseItem(HuntingPlayer player, int type)
		{
			Dictionary<string, object> p = new Dictionary<string, object> { { "action", "use" }, { "type", type } };
			return Json.Deserialize(Handlers.Dispatch("item", player.token, p).ToJson()) as Dictionary<string, object>;
		}

		/// <summary>Charges the player's continue of a hunt (config huntingContinueDiamond); the reply (sync, or error when short).</summary>
		public static Dictionary<string, object> Continue(HuntingPlayer player)
		{
			Reply r = new Reply(Sessions.ByToken(player.token));
			if (!Rewards.Spend(r, Rewards.CUR_DIAMOND, (int)Rewards.Config("huntingContinueDiamond", 0)))
				r = Reply.Error(ErrorCode.CLIENT, "not enough diamonds");
			return Json.Deserialize(r.ToJson()) as Dictionary<string, object>;
		}

		/// <summary>The number of maps of a boss stage (its HunterPortal map ids; 1 without portals).</summary>
		public static int Maps(int stageID)
		{
			int maps = 1;
			Dictionary<string, object> boss = Boss(stageID);
			Dictionary<string, object> param = boss != null ? P.Dict(boss, "param") : null;
			Dictionary<string, object> portals = param != null ? P.Dict(param, "HunterPortal") : null;
			if (portals != null)
				foreach (KeyValuePair<string, object> portal in portals)
				{
					maps = Math.Max(maps, P.ToInt(portal.Key));
					Dictionary<string, object> d = portal.Value as Dictionary<string, object>;
					if (d != null)
						maps = Math.Max(maps, P.Int(d, "toMapId"));
				}
			return maps;
		}

		/// <summary>The members of a player's team, as bag rows in team order (empty for an unknown team).</summary>
		public static List<Dictionary<string, object>> TeamHeroes(UserState user, int teamID)
		{
			List<Dictionary<string, object>> heroes = new List<Dictionary<string, object>>();
			Dictionary<string, object> team = user != null ? user.Find("team", "teamId", teamID) : null;
			if (team == null)
				return heroes;
			List<Dictionary<string, object>> members = new List<Dictionary<string, object>>();
			foreach (object o in P.List(team, "members") ?? new List<object>())
				if (o is Dictionary<string, object>)
					members.Add((Dictionary<string, object>)o);
			members.Sort((a, b) => P.Int(a, "order").CompareTo(P.Int(b, "order")));
			foreach (Dictionary<string, object> m in members)
			{
				Dictionary<string, object> hero = user.Find("bag", "bagID", P.Int(m, "bagID"));
				if (hero != null)
					heroes.Add(hero);
			}
			return heroes;
		}

		/// <summary>The player's first team (0 when none).</summary>
		public static int FirstTeam(UserState user)
		{
			int best = 0, bestNo = int.MaxValue;
			if (user != null)
				foreach (Dictionary<string, object> team in user.Table("team"))
					if (P.Int(team, "teamNo") < bestNo && TeamHeroes(user, P.Int(team, "teamId")).Count > 0)
					{
						best = P.Int(team, "teamId");
						bestNo = P.Int(team, "teamNo");
					}
			return best;
		}

		public static string Name(UserState user)
		{
			Dictionary<string, object> row = user != null ? user.Row : null;
			return row != null ? P.Str(row, "name", "") : "";
		}

		public static int Level(UserState user)
		{
			Dictionary<string, object> row = user != null ? user.Row : null;
			return row != null ? P.Int(row, "level", 1) : 1;
		}

		public static int BaseID(UserState user)
		{
			Dictionary<string, object> row = user != null ? user.Row : null;
			return row != null ? P.Int(row, "ingameBase") : 0;
		}
	}
}
