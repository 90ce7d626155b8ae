// Stand-in for the JsonViewer debug plug-in (JsonViewer.Log): keeps the last recorded JSON texts,
// each under a title, for viewing.
using System;
using System.Collections.Generic;

namespace JsonViewer
{
	public static class Log
	{
		public class Entry
		{
			public readonly DateTime time;
			public readonly string title;
			public readonly string json;

			public Entry(DateTime time, string title, string json)
			{
				this.time = time;
				this.title = title;
				this.json = json;
			}
		}

		private const int MAX_ENTRIES = 100;

		private static readonly List<Entry> entries = new List<Entry>();

		/// <summary>
		/// The recorded texts, oldest first (at most the last 100).
		/// </summary>
		public static IList<Entry> Entries
		{
			get
			{
				lock (entries)
				{
					return entries.ToArray();
				}
			}
		}

		public static void Record(string title, string json)
		{
			lock (entries)
			{
				entries.Add(new Entry(DateTime.Now, title, json));
				if (entries.Count > MAX_ENTRIES)
					entries.RemoveAt(0);
			}
		}
	}
}
