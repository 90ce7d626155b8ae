// Part of the game-server stand-in: the whole state as sync (sent with a new token): every data table
// the client's DB holds, overlaid by the player's own tables (his copies of stage/chapter/shopItem rows,
// his bag, teams, user row ...), as {action:"replace"}. Other handler files may add parts:
//   FullSync.Parts.Add((reply) => { ... reply.Replace(...) ... });
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class FullSync
	{
		public static readonly List<Action<Reply>> Parts = new List<Action<Reply>>();

		public static void Fill(Reply r)
		{
			UserState user = r.session.User;
			foreach (string table in DataSet.ClientTables())
				if (!user.tables.ContainsKey(table))
					r.Replace(table, DataSet.Table(table));
			foreach (KeyValuePair<string, List<Dictionary<string, object>>> pair in user.tables)
				if (Store.Keys.ContainsKey(pair.Key))
					r.Replace(pair.Key, pair.Value);
			foreach (KeyValuePair<string, List<object>> pair in user.plain)
				r.Replace(pair.Key, pair.Value);
			foreach (Action<Reply> part in Parts)
				part(r);
			r.SyncVersion(DataSet.version, DataSet.version);
		}
	}
}
