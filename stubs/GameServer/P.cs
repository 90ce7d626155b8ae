// Part of the game-server stand-in: reading request fields (MiniJSON values: int/long/double/string/bool,
// List<object>, Dictionary<string, object>).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public static class P
	{
		public static object Get(Dictionary<string, object> d, string key)
		{
			object v;
			return d != null && d.TryGetValue(key, out v) ? v : null;
		}

		public static bool Has(Dictionary<string, object> d, string key)
		{
			return Get(d, key) != null;
		}

		public static int Int(Dictionary<string, object> d, string key, int fallback = 0)
		{
			return ToInt(Get(d, key), fallback);
		}

		public static long Long(Dictionary<string, object> d, string key, long fallback = 0)
		{
			object v = Get(d, key);
			if (v == null)
				return fallback;
			if (v is string)
			{
				long l;
				return long.TryParse((string)v, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : fallback;
			}
			if (v is bool)
				return (bool)v ? 1 : 0;
			return Convert.ToInt64(v, CultureInfo.InvariantCulture);
		}

		public static int ToInt(object v, int fallback = 0)
		{
			if (v == null)
				return fallback;
			if (v is string)
			{
				double d;
				return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : fallback;
			}
			if (v is bool)
				return (bool)v ? 1 : 0;
			return Convert.ToInt32(v, CultureInfo.InvariantCulture);
		}

		public static double Double(Dictionary<string, object> d, string key, double fallback = 0)
		{
			object v = Get(d, key);
			if (v == null)
				return fallback;
			if (v is string)
			{
				double r;
				return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : fallback;
			}
			if (v is bool)
				return (bool)v ? 1 : 0;
			return Convert.ToDouble(v, CultureInfo.InvariantCulture);
		}

		public static string Str(Dictionary<string, object> d, string key, string fallback = null)
		{
			object v = Get(d, key);
			if (v == null)
				return fallback;
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		public static bool Bool(Dictionary<string, object> d, string key, bool fallback = false)
		{
			object v = Get(d, key);
			if (v == null)
				return fallback;
			if (v is bool)
				return (bool)v;
			if (v is string)
				return (string)v == "true" || (string)v == "1";
			return ToInt(v) != 0;
		}

		public static List<object> List(Dictionary<string, object> d, string key)
		{
			return Get(d, key) as List<object> ?? new List<object>();
		}

		public static Dictionary<string, object> Dict(Dictionary<string, object> d, string key)
		{
			return Get(d, key) as Dictionary<string, object>;
		}

		/// <summary>A list of ids: plain numbers, or rows from which the field idKey (e.g. "bagID") is read.</summary>
		public static List<int> IntList(Dictionary<string, object> d, string key, string idKey = null)
		{
			List<int> ids = new List<int>();
			foreach (object o in List(d, key))
			{
				Dictionary<string, object> row = o as Dictionary<string, object>;
				if (row == null)
					ids.Add(ToInt(o));
				else if (idKey != null)
					ids.Add(Int(row, idKey));
				else
					foreach (object v in row.Values)
					{
						ids.Add(ToInt(v));
						break;
					}
			}
			return ids;
		}
	}
}
