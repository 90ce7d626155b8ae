// Part of the game-server stand-in: a reply being built: top-level fields (token, user, stage ...),
// result, error and the sync of the tables the request changed (see the API comment in Server.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

namespace GameServer
{
	public class Reply
	{
		public readonly Session session;
		public readonly Dictionary<string, object> result = new Dictionary<string, object>();
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		readonly Dictionary<string, Dictionary<string, object>> sync = new Dictionary<string, Dictionary<string, object>>();
		Dictionary<string, object> error;

		public Reply(Session session)
		{
			this.session = session;
		}

		public static Reply Error(int code, string message)
		{
			Reply r = new Reply(null);
			r.error = new Dictionary<string, object> { { "code", code }, { "message", message ?? string.Empty } };
			return r;
		}

		/// <summary>A top-level field of the reply (authorization, token, expire, userID, secret, stage ...).</summary>
		public object this[string key]
		{
			get { object v; return fields.TryGetValue(key, out v) ? v : null; }
			set { fields[key] = value; }
		}

		/// <summary>A time as the client reads it (local "yyyy-MM-dd HH:mm:ss").</summary>
		public static string Time(DateTime time)
		{
			return time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		UserState User
		{
			get { return session == null ? null : session.User; }
		}

		/// <summary>The player's "user" row.</summary>
		public Dictionary<string, object> UserRow()
		{
			return User.Row;
		}

		Dictionary<string, object> TableSync(string table)
		{
			Dictionary<string, object> t;
			if (!sync.TryGetValue(table, out t))
			{
				t = new Dictionary<string, object>();
				sync[table] = t;
			}
			return t;
		}

		static List<object> Part(Dictionary<string, object> t, string name)
		{
			object v;
			if (!t.TryGetValue(name, out v))
			{
				v = new List<object>();
				t[name] = v;
			}
			return (List<object>)v;
		}

		static void Put(string table, List<object> list, Dictionary<string, object> row)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (Store.SameKey(table, (Dictionary<string, object>)list[i], row))
				{
					list[i] = row;
					return;
				}
			}
			list.Add(row);
		}

		/// <summary>Adds row to the player's table and to the sync (insertData).</summary>
		public void Insert(string table, Dictionary<string, object> row)
		{
			User.Table(table).Add(row);
			Put(table, Part(TableSync(table), "insertData"), row);
		}

		/// <summary>The row changed: it replaces the stored row with its key (or is added) and goes to the sync (updateData).</summary>
		public void Update(string table, Dictionary<string, object> row)
		{
			List<Dictionary<string, object>> rows = User.Table(table);
			int at = rows.FindIndex(x => ReferenceEquals(x, row));
			if (at < 0)
				at = rows.FindIndex(x => Store.SameKey(table, x, row));
			if (at < 0)
				rows.Add(row);
			else
				rows[at] = row;
			Dictionary<string, object> t = TableSync(table);
			object inserted;
			if (t.TryGetValue("insertData", out inserted) && ((List<object>)inserted).Exists(x => Store.SameKey(table, (Dictionary<string, object>)x, row)))
				Put(table, (List<object>)inserted, row);
			else
				Put(table, Part(t, "updateData"), row);
		}

		/// <summary>Removes the row from the player's table and puts it in the sync (deleteData).</summary>
		public void Delete(string table, Dictionary<string, object> row)
		{
			User.Table(table).RemoveAll(x => ReferenceEquals(x, row) || Store.SameKey(table, x, row));
			Dictionary<string, object> t = TableSync(table);
			object v;
			if (t.TryGetValue("insertData", out v))
				((List<object>)v).RemoveAll(x => Store.SameKey(table, (Dictionary<string, object>)x, row));
			if (t.TryGetValue("updateData", out v))
				((List<object>)v).RemoveAll(x => Store.SameKey(table, (Dictionary<string, object>)x, row));
			Put(table, Part(t, "deleteData"), row);
		}

		/// <summary>Adds a plain value (e.g. a card id to userCardHistory) to the player's plain table and to the sync.</summary>
		public void InsertPlain(string table, object value)
		{
			User.Plain(table).Add(value);
			Part(TableSync(table), "insertData").Add(value);
		}

		/// <summary>Sends the whole table: sync {action:"replace", data:rows}.</summary>
		public void Replace<T>(string table, IEnumerable<T> rows)
		{
			Dictionary<string, object> t = new Dictionary<string, object>();
			t["action"] = "replace";
			List<object> data = new List<object>();
			foreach (T row in rows)
				data.Add(row);
			t["data"] = data;
			sync[table] = t;
		}

		/// <summary>The data versions the client keeps (sent with the full sync).</summary>
		public void SyncVersion(string version, string dbVersion)
		{
			syncVersion = version;
			syncDbVersion = dbVersion;
		}

		string syncVersion;
		string syncDbVersion;

		public string ToJson()
		{
			Dictionary<string, object> d = new Dictionary<string, object>(fields);
			if (error != null)
				d["error"] = error;
			else
				d["result"] = result;
			if (sync.Count > 0 || syncVersion != null)
			{
				Dictionary<string, object> s = new Dictionary<string, object>();
				foreach (KeyValuePair<string, Dictionary<string, object>> pair in sync)
					s[pair.Key] = pair.Value;
				if (syncVersion != null)
					s["version"] = syncVersion;
				if (syncDbVersion != null)
					s["dbVersion"] = syncDbVersion;
				d["sync"] = s;
			}
			d["serverTime"] = Time(DateTime.Now);
			return Json.Serialize(d);
		}
	}
}
