// Part of the game-server stand-in: "sync": the client asks for items (table names, e.g. "stageRank",
// "friend", "friendMore": the friend list brought up to date) and gets them as whole tables. An item another handler file fills itself is
// registered in Items; any other item is the player's own table of that name, or else the data set's.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class SyncHandlers
	{
		public static readonly Dictionary<string, Action<Session, Reply>> Items = new Dictionary<string, Action<Session, Reply>>();

		public static void Register()
		{
			Handlers.Register("sync", "", Sync);
			Handlers.Register("sync", "sync", Sync);
		}

		/// <summary>The friend list with each friend's current level, leader team and card.</summary>
		static void Friends(Session s, Reply r)
		{
			List<Dictionary<string, object>> rows = s.User.Table("friend");
			for (int i = 0; i < rows.Count; i++)
			{
				UserState other = Store.Get(P.Int(rows[i], "userID"));
				if (other != null)
					rows[i] = Meta.FriendRow(other, true);
			}
			r.Replace("friend", rows);
		}

		static Reply Sync(Session s, Dictionary<string, object> p)
		{
			Reply r = new Reply(s);
			foreach (object o in P.List(p, "items"))
			{
				string item = Convert.ToString(o);
				Action<Session, Reply> fill;
				if (Items.TryGetValue(item, out fill))
					fill(s, r);
				else if (item == "friend" || item == "friendMore")
					Friends(s, r);
				else if (s.User.tables.ContainsKey(item))
					r.Replace(item, s.User.tables[item]);
				else if (s.User.plain.ContainsKey(item))
					r.Replace(item, s.User.plain[item]);
				else if (Store.Keys.ContainsKey(item))
					r.Replace(item, DataSet.Table(item));
				else
					return Reply.Error(ErrorCode.CLIENT, "unknown sync item " + item);
			}
			r.result["code"] = 1;
			return r;
		}
	}
}
