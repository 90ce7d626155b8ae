// Part of the game-server stand-in: the team requests (path "team"): formation (the members of the
// player's teams and the equipment each member wears) and leader (the team other players see).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class TeamHandlers
	{
		const int TEAM_CHANGED = 1;
		const int MAX_MEMBERS = 5;
		const int MAX_EQUIPS = 2;

		public static void Register()
		{
			Handlers.Register("team", "formation", Formation);
			Handlers.Register("team", "leader", Leader);
		}

		/// <summary>
		/// Each listed team gets the listed members in order (order 0 leads); a team's total cost must
		/// stay within the player's cost. The equipment a listed hero wears becomes exactly its "equips".
		/// </summary>
		static Reply Formation(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			List<object> teams = P.List(param, "teams");
			if (teams.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "no team");
			int maxCost = P.Int(u.Row, "cost");
			Dictionary<int, List<int>> wear = new Dictionary<int, List<int>>();
			List<KeyValuePair<Dictionary<string, object>, List<int>>> changes = new List<KeyValuePair<Dictionary<string, object>, List<int>>>();
			foreach (object o in teams)
			{
				Dictionary<string, object> t = o as Dictionary<string, object>;
				int teamID = P.Int(t, "teamID");
				Dictionary<string, object> team = u.Find("team", "teamId", teamID);
				if (team == null)
					return Reply.Error(ErrorCode.CLIENT, "unknown team " + teamID);
				List<int> members = new List<int>();
				int totalCost = 0;
				foreach (object mo in P.List(t, "members"))
				{
					Dictionary<string, object> m = mo as Dictionary<string, object>;
					int bagID = P.Int(m, "bagID");
					Dictionary<string, object> hero = Meta.Hero(u, bagID);
					if (hero == null)
						return Reply.Error(ErrorCode.CLIENT, "unknown hero " + bagID);
					if (members.Contains(bagID))
						return Reply.Error(ErrorCode.CLIENT, "hero " + bagID + " is twice in team " + teamID);
					members.Add(bagID);
					totalCost += P.Int(hero, "cost");
					List<int> equips = Meta.Distinct(P.IntList(m, "equips", "equipBagID"));
					if (equips == null || equips.Count > MAX_EQUIPS)
						return Reply.Error(ErrorCode.CLIENT, "hero " + bagID + " wears too much");
					foreach (int equipBagID in equips)
					{
						if (Meta.Equip(u, equipBagID) == null)
							return Reply.Error(ErrorCode.CLIENT, "unknown equipment " + equipBagID);
					}
					wear[bagID] = equips;
				}
				if (members.Count > MAX_MEMBERS)
					return Reply.Error(ErrorCode.CLIENT, "a team holds at most " + MAX_MEMBERS + " heroes");
				if (maxCost > 0 && totalCost > maxCost)
					return Reply.Error(ErrorCode.CLIENT, "team " + teamID + " costs more than " + maxCost);
				team = DataSet.Copy(team);
				team["totalCost"] = totalCost;
				changes.Add(new KeyValuePair<Dictionary<string, object>, List<int>>(team, members));
			}

			Reply r = new Reply(s);
			Dictionary<int, string> teamsBefore = TeamsOfHeroes(u);
			foreach (KeyValuePair<Dictionary<string, object>, List<int>> change in changes)
			{
				Dictionary<string, object> team = change.Key;
				List<object> rows = new List<object>();
				for (int i = 0; i < change.Value.Count; i++)
					rows.Add(new Dictionary<string, object> { { "teamID", team["teamId"] }, { "bagID", change.Value[i] }, { "order", i } });
				team["members"] = rows;
				team["heroes"] = new List<object>();
				r.Update("team", team);
			}
			// The bag rows of the heroes whose teams changed carry their teams (hasTeam, teamIDs), as the client's sync reads them.
			Dictionary<int, string> teamsAfter = TeamsOfHeroes(u);
			foreach (Dictionary<string, object> hero in u.Table("bag").ToArray())
			{
				int bagID = P.Int(hero, "bagID");
				string before, after;
				teamsBefore.TryGetValue(bagID, out before);
				teamsAfter.TryGetValue(bagID, out after);
				if (before == after)
					continue;
				List<int> ids = after == null ? new List<int>() : new List<string>(after.Split(',')).ConvertAll(int.Parse);
				hero["teamIDs"] = Meta.ToObjects(ids);
				hero["hasTeam"] = ids.Count > 0;
				r.Update("bag", hero);
			}
			// Equipment: each listed hero wears exactly its listed items.
			foreach (Dictionary<string, object> equip in u.Table("equipBag").ToArray())
			{
				int equipBagID = P.Int(equip, "equipBagID");
				List<int> cards = P.IntList(equip, "cards");
				List<int> now = new List<int>();
				foreach (int bagID in cards)
				{
					if (!wear.ContainsKey(bagID) && Meta.Hero(u, bagID) != null)
						now.Add(bagID);
				}
				foreach (KeyValuePair<int, List<int>> pair in wear)
				{
					if (pair.Value.Contains(equipBagID))
						now.Add(pair.Key);
				}
				if (string.Join(",", now) != string.Join(",", cards))
				{
					equip["cards"] = Meta.ToObjects(now);
					equip["isEquipped"] = now.Count > 0;
					r.Update("equipBag", equip);
				}
			}
			r.result["code"] = TEAM_CHANGED;
			return r;
		}

		/// <summary>Each hero in a team: the ids of its teams ("1,4").</summary>
		static Dictionary<int, string> TeamsOfHeroes(UserState u)
		{
			Dictionary<int, string> teams = new Dictionary<int, string>();
			foreach (Dictionary<string, object> team in u.Table("team"))
				foreach (object m in P.List(team, "members"))
				{
					int bagID = P.Int(m as Dictionary<string, object>, "bagID");
					string ids;
					teams[bagID] = teams.TryGetValue(bagID, out ids) ? ids + "," + P.Int(team, "teamId") : P.Int(team, "teamId").ToString();
				}
			return teams;
		}

		/// <summary>The team set as the player's leader team is the one friends see and borrow.</summary>
		static Reply Leader(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int teamID = P.Int(param, "teamID");
			Dictionary<string, object> team = u.Find("team", "teamId", teamID);
			if (team == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown team " + teamID);
			if (P.List(team, "members").Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "team " + teamID + " is empty");
			u.memo["leaderTeamID"] = teamID;
			Reply r = new Reply(s);
			r.result["code"] = TEAM_CHANGED;
			return r;
		}
	}
}
