// Stand-in for UnityEngine.PlayerPrefs: small key/value store kept in memory, loaded lazily from
// and written on Save() to "<Application.persistentDataPath>/PlayerPrefs.json".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>
	/// Keeps only ints and strings; Unity's PlayerPrefs also stores floats through SetFloat and
	/// GetFloat.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly object sLock = new object();
		// Each key holds one value: an int or a string (setting one type replaces the other).
		static Dictionary<string, object> sValues;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (sValues == null) sValues = Load();
				return sValues;
			}
		}

		// File form: {"key": {"int": 3}, "key2": {"string": "abc"}}
		static Dictionary<string, object> Load()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path)) return values;
			try
			{
				JsonObject root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
				if (root == null) return values;
				foreach (KeyValuePair<string, JsonNode> kv in root)
				{
					JsonObject entry = kv.Value as JsonObject;
					if (entry == null) continue;
					JsonNode v;
					if (entry.TryGetPropertyValue("int", out v) && v != null) values[kv.Key] = v.GetValue<int>();
					else if (entry.TryGetPropertyValue("string", out v) && v != null) values[kv.Key] = v.GetValue<string>();
				}
			}
			catch (Exception e)
			{
				Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
			}
			return values;
		}

		/// <summary>
		/// The file is written only here; Unity also writes its preferences to disk when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			lock (sLock)
			{
				JsonObject root = new JsonObject();
				foreach (KeyValuePair<string, object> kv in Values)
				{
					JsonObject entry = new JsonObject();
					if (kv.Value is int) entry["int"] = (int)kv.Value;
					else entry["string"] = (string)kv.Value;
					root[kv.Key] = entry;
				}
				string path = FilePath;
				string tmp = path + ".tmp";
				File.WriteAllText(tmp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
				File.Move(tmp, path, true);
			}
		}

		public static void SetInt(string key, int value) { lock (sLock) Values[key] = value; }
		public static void SetString(string key, string value) { lock (sLock) Values[key] = value ?? string.Empty; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			lock (sLock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
			}
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			lock (sLock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
			}
		}

		public static bool HasKey(string key) { lock (sLock) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (sLock) Values.Remove(key); }
		public static void DeleteAll() { lock (sLock) Values.Clear(); }
	}
}
