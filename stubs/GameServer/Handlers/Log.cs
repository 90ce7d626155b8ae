// Part of the game-server stand-in: "log": error reports of the client (kept in memory, answered with
// the report's id) and the registration of a device's push id.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class LogHandlers
	{
		public class Report
		{
			public int logID;
			public int userID;
			public string device;
			public string version;
			public string log;
			public DateTime time;
		}

		public static readonly List<Report> Reports = new List<Report>();
		// userID -> device push identifier
		public static readonly Dictionary<int, string> PushIDs = new Dictionary<int, string>();

		public static void Register()
		{
			Handlers.RegisterOpen("log", "log", Log);
			Handlers.RegisterOpen("log", "register", PushRegister);
		}

		static Reply Log(Session s, Dictionary<string, object> p)
		{
			string text = P.Str(p, "log", string.Empty);
			if (text.Length == 0)
				return Reply.Error(ErrorCode.CLIENT, "empty log");
			Report report = new Report();
			report.logID = Store.NextId("log");
			report.userID = P.Int(p, "userID");
			report.device = P.Str(p, "device", string.Empty);
			report.version = P.Str(p, "version", string.Empty);
			report.log = text;
			report.time = DateTime.Now;
			Reports.Add(report);
			Console.WriteLine("[log " + report.logID + "] user " + report.userID + ": " + text);
			Reply r = new Reply(s);
			r.result["logID"] = report.logID;
			r.result["code"] = 1;
			return r;
		}

		static Reply PushRegister(Session s, Dictionary<string, object> p)
		{
			int userID = s.User != null ? s.userID : 0;
			if (userID == 0 || string.IsNullOrEmpty(P.Str(p, "identifier")))
				return Reply.Error(ErrorCode.CLIENT, "no user or identifier");
			PushIDs[userID] = P.Str(p, "identifier");
			Reply r = new Reply(s);
			r.result["code"] = 1;
			return r;
		}
	}
}
