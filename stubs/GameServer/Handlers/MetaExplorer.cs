// Part of the game-server stand-in: expeditions (path "explorer"): start one on a cleared chapter (free
// once a day, else for its cost in explorer tickets), end it when its hours have passed (finds drawn from
// the chapter's explorerItem rows by rate, one per hour), end all finished ones, and take the one extra
// find an ended expedition offers.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class ExplorerHandlers
	{
		public static void Register()
		{
			Handlers.Register("explorer", "start", Start);
			Handlers.Register("explorer", "end", End);
			Handlers.Register("explorer", "endAll", EndAll);
			Handlers.Register("explorer", "extra", Extra);
		}

		static List<int> Extras(UserState u)
		{
			object list;
			if (!u.memo.TryGetValue("explorerExtra", out list))
			{
				list = new List<int>();
				u.memo["explorerExtra"] = list;
			}
			return (List<int>)list;
		}

		static Reply Start(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			MetaSetup.Ensure(u);
			int chapterID = P.Int(param, "chapterID");
			Dictionary<string, object> row = u.Find("userExplorer", "chapterID", chapterID);
			if (row == null)
				return Reply.Error(ErrorCode.CLIENT, "chapter " + chapterID + " has no expedition");
			Dictionary<string, object> chapter = u.Find("chapter", "chapterID", chapterID);
			if (chapter == null || !P.Bool(chapter, "clear"))
				return Reply.Error(ErrorCode.CLIENT, "clear the chapter first");
			if (P.Bool(row, "active"))
				return Reply.Error(ErrorCode.CLIENT, "the expedition is under way");
			Reply r = new Reply(s);
			if (P.Bool(row, "free"))
			{
				// The free expedition of the day is used up on every chapter.
				foreach (Dictionary<string, object> other in u.Table("userExplorer"))
				{
					if (other != row && P.Bool(other, "free"))
					{
						other["free"] = false;
						r.Update("userExplorer", other);
					}
				}
			}
			else if (!Rewards.Spend(r, Rewards.CUR_EXPLORER, P.Int(row, "cost")))
				return Reply.Error(ErrorCode.CLIENT, "not enough explorer tickets");
			DateTime now = Meta.Now;
			row["free"] = false;
			row["active"] = true;
			row["startDate"] = Meta.Time(now);
			row["endDate"] = Meta.Time(now.AddHours(Math.Max(0, P.Double(row, "hours"))));
			r.Update("userExplorer", row);
			Extras(u).Remove(chapterID);
			r.result["code"] = 0;
			return r;
		}

		static bool Finished(Dictionary<string, object> row)
		{
			return P.Bool(row, "active") && Meta.ReadTime(row, "endDate") <= Meta.Now;
		}

		static List<Dictionary<string, object>> Finds(int chapterID, int count)
		{
			List<Dictionary<string, object>> items = DataSet.FindAll("explorerItem", "chapterID", chapterID);
			List<Dictionary<string, object>> finds = new List<Dictionary<string, object>>();
			for (int i = 0; i < count; i++)
			{
				Dictionary<string, object> item = Meta.Draw(items);
				if (item != null)
					finds.Add(item);
			}
			return finds;
		}

		static void Finish(Reply r, UserState u, Dictionary<string, object> row, List<Dictionary<string, object>> finds, Rewards.Gains gains)
		{
			Meta.GiveAll(r, finds, gains);
			row["active"] = false;
			r.Update("userExplorer", row);
			List<int> extras = Extras(u);
			if (!extras.Contains(P.Int(row, "chapterID")))
				extras.Add(P.Int(row, "chapterID"));
		}

		static Reply End(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int chapterID = P.Int(param, "chapterID");
			Dictionary<string, object> row = u.Find("userExplorer", "chapterID", chapterID);
			if (row == null || !P.Bool(row, "active"))
				return Reply.Error(ErrorCode.CLIENT, "no expedition on chapter " + chapterID);
			if (!Finished(row))
				return Reply.Error(ErrorCode.CLIENT, "the expedition is not back yet");
			List<Dictionary<string, object>> finds = Finds(chapterID, Math.Max(1, P.Int(row, "hours")));
			if (!Meta.Fits(u, finds))
				return Reply.Error(ErrorCode.CLIENT, "the bag is full");
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			Finish(r, u, row, finds, gains);
			gains.Into(r);
			r.result["code"] = 0;
			return r;
		}

		static Reply EndAll(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			int ended = 0;
			foreach (Dictionary<string, object> row in u.Table("userExplorer").ToArray())
			{
				if (!Finished(row))
					continue;
				List<Dictionary<string, object>> finds = Finds(P.Int(row, "chapterID"), Math.Max(1, P.Int(row, "hours")));
				if (!Meta.Fits(u, finds))
					continue;
				Finish(r, u, row, finds, gains);
				ended++;
			}
			if (ended == 0)
				return Reply.Error(ErrorCode.CLIENT, "no expedition is back");
			gains.Into(r);
			r.result["code"] = 0;
			return r;
		}

		static Reply Extra(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int chapterID = P.Int(param, "chapterID");
			List<int> extras = Extras(u);
			if (P.Int(param, "get") == 0 || !extras.Contains(chapterID))
				return Reply.Error(ErrorCode.CLIENT, "no extra find on chapter " + chapterID);
			List<Dictionary<string, object>> finds = Finds(chapterID, 1);
			if (!Meta.Fits(u, finds))
				return Reply.Error(ErrorCode.CLIENT, "the bag is full");
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			Meta.GiveAll(r, finds, gains);
			extras.Remove(chapterID);
			gains.Into(r);
			r.result["code"] = 0;
			return r;
		}
	}
}
