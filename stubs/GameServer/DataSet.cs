// Part of the game-server stand-in: the shipped data set. Every Data/<table>.json (copied to the output)
// is a JSON array of rows. Tables the client's DB knows (Store.Keys) are sent to the client at login;
// the others (stage layouts, drop lists ...) are the server's own.
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;

namespace GameServer
{
	public static class DataSet
	{
		static readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();

		/// <summary>The data version (changes when any data file changes), sent as sync version/dbVersion.</summary>
		public static string version = "1";

		public static void Load()
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Data");
			long stamp = 0;
			foreach (string file in Directory.GetFiles(dir, "*.json"))
			{
				List<object> rows = Json.Deserialize(File.ReadAllText(file)) as List<object>;
				if (rows == null)
					throw new InvalidDataException(file + " is not a JSON array");
				List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
				foreach (object row in rows)
					list.Add((Dictionary<string, object>)row);
				tables[Path.GetFileNameWithoutExtension(file)] = list;
				stamp = Math.Max(stamp, File.GetLastWriteTimeUtc(file).Ticks);
			}
			version = (stamp / TimeSpan.TicksPerSecond).ToString();
		}

		/// <summary>The rows of a data table (empty if the data set has none). Do not change them.</summary>
		public static List<Dictionary<string, object>> Table(string name)
		{
			List<Dictionary<string, object>> rows;
			return tables.TryGetValue(name, out rows) ? rows : new List<Dictionary<string, object>>();
		}

		/// <summary>The names of the data tables the client's DB holds.</summary>
		public static List<string> ClientTables()
		{
			List<string> names = new List<string>();
			foreach (string name in tables.Keys)
				if (Store.Keys.ContainsKey(name))
					names.Add(name);
			return names;
		}

		public static Dictionary<string, object> Find(string table, string key, object value)
		{
			return FindIn(Table(table), key, value);
		}

		public static List<Dictionary<string, object>> FindAll(string table, string key, object value)
		{
			return Table(table).FindAll(r => Same(P.Get(r, key), value));
		}

		public static Dictionary<string, object> FindIn(List<Dictionary<string, object>> rows, string key, object value)
		{
			return rows.Find(r => Same(P.Get(r, key), value));
		}

		/// <summary>Equal values, numbers compared as numbers.</summary>
		public static bool Same(object a, object b)
		{
			if (a == null || b == null)
				return a == b;
			if (IsNumber(a) && IsNumber(b))
				return Convert.ToDouble(a) == Convert.ToDouble(b);
			return Equals(a, b) || a.ToString() == b.ToString();
		}

		static bool IsNumber(object v)
		{
			return v is int || v is long || v is double || v is float;
		}

		/// <summary>A deep copy of a row (to give a player his own copy of a data row).</summary>
		public static Dictionary<string, object> Copy(Dictionary<string, object> row)
		{
			return (Dictionary<string, object>)Json.Deserialize(Json.Serialize(row));
		}
	}
}
