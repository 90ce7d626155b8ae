// Part of the game-server stand-in: "dlc" (the download index: the data set's resource rows) and
// "dl?file=<path>" (a file from Data/dl/, the stand-in's small set of downloadable files).
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	public static class DownloadHandlers
	{
		public static void Register()
		{
			Handlers.Register("dlc", "*", Index);
		}

		static Reply Index(Session s, Dictionary<string, object> p)
		{
			Reply r = new Reply(s);
			r.Replace("resource", DataSet.Table("resource"));
			r.result["code"] = 1;
			return r;
		}

		/// <summary>The bytes of a download file, or null when there is none (or the name leaves Data/dl).</summary>
		public static byte[] File(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "Data", "dl"));
			string path = Path.GetFullPath(Path.Combine(root, name.TrimStart('/')));
			if (!path.StartsWith(root + Path.DirectorySeparatorChar) || !System.IO.File.Exists(path))
				return null;
			return System.IO.File.ReadAllBytes(path);
		}
	}
}
