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

		/// <summary>The key fields of each table's rows: the client's own (DBStore.keys).</summary>
		public static readonly Dictionary<string, string[]> Keys = DBStore.keys;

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
