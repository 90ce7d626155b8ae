// Part of the game-server stand-in: one player's state: credentials and the player's tables
// (name -> rows, as the client's DB tables: "user", "bag", "equipBag", "team", "gift", ...).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class UserState
	{
		public int userID;
		public string secret;
		public string email;
		public string password;
		public string device;
		public readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();
		// Tables whose rows are plain values (userCardHistory, userEquipmentHistory: ids).
		public readonly Dictionary<string, List<object>> plain = new Dictionary<string, List<object>>();
		// Free per-user values handlers keep between requests (e.g. the stage being played).
		public readonly Dictionary<string, object> memo = new Dictionary<string, object>();

		/// <summary>The rows of table (created empty on first use).</summary>
		public List<Dictionary<string, object>> Table(string name)
		{
			List<Dictionary<string, object>> rows;
			if (!tables.TryGetValue(name, out rows))
			{
				rows = new List<Dictionary<string, object>>();
				tables[name] = rows;
			}
			return rows;
		}

		/// <summary>The values of a plain table (created empty on first use).</summary>
		public List<object> Plain(string name)
		{
			List<object> values;
			if (!plain.TryGetValue(name, out values))
			{
				values = new List<object>();
				plain[name] = values;
			}
			return values;
		}

		/// <summary>The first row of table whose field key equals value (numbers compared as numbers), or null.</summary>
		public Dictionary<string, object> Find(string table, string key, object value)
		{
			return DataSet.FindIn(Table(table), key, value);
		}

		/// <summary>The player's own row of the "user" table.</summary>
		public Dictionary<string, object> Row
		{
			get { return Find("user", "userID", userID); }
		}
	}
}
