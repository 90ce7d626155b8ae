// Part of the game-server stand-in: the requests between players: friends (path "friend": request,
// accept, reject, cancel, delete, buff, search), messages ("message": send, remove), mission help
// ("mission": askHelp, cancelAskHelp, help, cancelHelp) and Facebook invitations ("fbInvite": invite).
// The player's own rows go to the sync; the other player's tables are changed in place and reach his
// client with his next sync.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class SocialHandlers
	{
		const int MAX_MESSAGE = 200;

		public static void Register()
		{
			Handlers.Register("friend", "request", Request);
			Handlers.Register("friend", "accept", Accept);
			Handlers.Register("friend", "reject", Reject);
			Handlers.Register("friend", "cancel", Cancel);
			Handlers.Register("friend", "delete", Delete);
			Handlers.Register("friend", "buff", Buff);
			Handlers.Register("friend", "search", Search);
			Handlers.Register("message", "send", Send);
			Handlers.Register("message", "remove", Remove);
			Handlers.Register("mission", "askHelp", AskHelp);
			Handlers.Register("mission", "cancelAskHelp", CancelAskHelp);
			Handlers.Register("mission", "help", Help);
			Handlers.Register("mission", "cancelHelp", CancelHelp);
			Handlers.Register("fbInvite", "invite", Invite);
		}

		#region Friends

		static bool IsFriend(UserState u, int userID)
		{
			return u.Find("friend", "userID", userID) != null;
		}

		static bool FriendsFull(UserState u)
		{
			int slots = P.Int(u.Row, "friendSlot");
			return slots > 0 && u.Table("friend").Count >= slots;
		}

		/// <summary>A friend request row (FriendRequestData) as the owner's table holds it: it shows the other player.</summary>
		static Dictionary<string, object> RequestRow(int id, int toUserID, int fromUserID, UserState shown, string date)
		{
			Dictionary<string, object> friend = Meta.FriendRow(shown, false);
			Dictionary<string, object> row = new Dictionary<string, object>();
			row["friendRequestID"] = id;
			row["userID"] = toUserID;
			row["requestUserID"] = fromUserID;
			row["name"] = friend["name"];
			row["level"] = friend["level"];
			row["requestDate"] = date;
			if (friend.ContainsKey("card"))
				row["card"] = friend["card"];
			return row;
		}

		static void RemoveRequest(UserState other, int friendRequestID)
		{
			other.Table("friendRequest").RemoveAll(x => P.Int(x, "friendRequestID") == friendRequestID);
		}

		static Reply Request(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int toUserID = P.Int(param, "toUserID");
			UserState other = Store.Get(toUserID);
			if (other == null)
				return Reply.Error(ErrorCode.USER_NOT_FOUND, "no such user");
			if (toUserID == u.userID)
				return Reply.Error(ErrorCode.CLIENT, "you cannot befriend yourself");
			if (IsFriend(u, toUserID))
				return Reply.Error(ErrorCode.CLIENT, "already friends");
			if (u.Table("friendRequest").Exists(x => P.Int(x, "userID") == toUserID || P.Int(x, "requestUserID") == toUserID))
				return Reply.Error(ErrorCode.CLIENT, "a request is already pending");
			if (FriendsFull(u))
				return Reply.Error(ErrorCode.CLIENT, "your friend list is full");
			int id = Store.NextId("friendRequest");
			string date = Meta.Time(Meta.Now);
			Reply r = new Reply(s);
			r.Insert("friendRequest", RequestRow(id, toUserID, u.userID, other, date));
			other.Table("friendRequest").Add(RequestRow(id, toUserID, u.userID, u, date));
			r.result["code"] = 0;
			return r;
		}

		/// <summary>The request with that id in the player's table, sent to him (toMe) or by him.</summary>
		static Dictionary<string, object> OwnRequest(UserState u, int friendRequestID, bool toMe)
		{
			Dictionary<string, object> row = u.Find("friendRequest", "friendRequestID", friendRequestID);
			if (row == null)
				return null;
			int side = toMe ? P.Int(row, "userID") : P.Int(row, "requestUserID");
			return side == u.userID ? row : null;
		}

		static Reply Accept(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int id = P.Int(param, "friendRequestID");
			Dictionary<string, object> row = OwnRequest(u, id, true);
			if (row == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown friend request " + id);
			UserState other = Store.Get(P.Int(row, "requestUserID"));
			Reply r = new Reply(s);
			if (other == null)
			{
				r.Delete("friendRequest", row);
				return Reply.Error(ErrorCode.USER_NOT_FOUND, "no such user");
			}
			if (FriendsFull(u) || FriendsFull(other))
				return Reply.Error(ErrorCode.CLIENT, "the friend list is full");
			r.Delete("friendRequest", row);
			RemoveRequest(other, id);
			r.Insert("friend", Meta.FriendRow(other, true));
			other.Table("friend").Add(Meta.FriendRow(u, true));
			r.result["code"] = 0;
			return r;
		}

		static Reply Reject(Session s, Dictionary<string, object> param)
		{
			return DropRequest(s, param, true);
		}

		static Reply Cancel(Session s, Dictionary<string, object> param)
		{
			return DropRequest(s, param, false);
		}

		static Reply DropRequest(Session s, Dictionary<string, object> param, bool toMe)
		{
			UserState u = s.User;
			int id = P.Int(param, "friendRequestID");
			Dictionary<string, object> row = OwnRequest(u, id, toMe);
			if (row == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown friend request " + id);
			UserState other = Store.Get(P.Int(row, toMe ? "requestUserID" : "userID"));
			if (other != null)
				RemoveRequest(other, id);
			Reply r = new Reply(s);
			r.Delete("friendRequest", row);
			r.result["code"] = 0;
			return r;
		}

		static Reply Delete(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int friendID = P.Int(param, "friendUserID");
			Dictionary<string, object> row = u.Find("friend", "userID", friendID);
			if (row == null)
				return Reply.Error(ErrorCode.CLIENT, "not a friend");
			UserState other = Store.Get(friendID);
			if (other != null)
				other.Table("friend").RemoveAll(x => P.Int(x, "userID") == u.userID);
			Reply r = new Reply(s);
			r.Delete("friend", row);
			r.result["code"] = 0;
			return r;
		}

		/// <summary>A buff for a friend, once a day per friend; both sides keep the record (friendBuff).</summary>
		static Reply Buff(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int friendID = P.Int(param, "friendUserID");
			UserState other = Store.Get(friendID);
			if (other == null || !IsFriend(u, friendID))
				return Reply.Error(ErrorCode.CLIENT, "not a friend");
			Dictionary<string, object> row = u.Table("friendBuff").Find(x => P.Int(x, "fromUserID") == u.userID && P.Int(x, "userID") == friendID);
			if (row != null && Meta.ReadTime(row, "date").Date == Meta.Now.Date)
				return Reply.Error(ErrorCode.CLIENT, "this friend was buffed today");
			Dictionary<string, object> buff = new Dictionary<string, object> { { "fromUserID", u.userID }, { "userID", friendID }, { "date", Meta.Time(Meta.Now) } };
			Reply r = new Reply(s);
			r.Update("friendBuff", buff);
			other.Table("friendBuff").RemoveAll(x => P.Int(x, "fromUserID") == u.userID && P.Int(x, "userID") == friendID);
			other.Table("friendBuff").Add(DataSet.Copy(buff));
			r.result["code"] = 0;
			return r;
		}

		/// <summary>A player by id: top-level "user" and "card" (his leader hero); an unknown id answers result code 3001.</summary>
		static Reply Search(Session s, Dictionary<string, object> param)
		{
			int userID = P.Int(param, "userID");
			UserState other = Store.Get(userID);
			Reply r = new Reply(s);
			if (other == null)
			{
				r.result["code"] = ErrorCode.USER_NOT_FOUND;
				return r;
			}
			Dictionary<string, object> friend = Meta.FriendRow(other, IsFriend(s.User, userID));
			r["user"] = new Dictionary<string, object> { { "userID", userID }, { "name", friend["name"] }, { "level", friend["level"] }, { "lastLoginDate", friend["lastLoginDate"] } };
			if (friend.ContainsKey("card"))
				r["card"] = friend["card"];
			r.result["code"] = 0;
			return r;
		}

		#endregion

		#region Messages

		static Reply Send(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int toUserID = P.Int(param, "toUserID");
			string text = P.Str(param, "message", string.Empty);
			UserState other = Store.Get(toUserID);
			if (other == null)
				return Reply.Error(ErrorCode.USER_NOT_FOUND, "no such user");
			if (!IsFriend(u, toUserID))
				return Reply.Error(ErrorCode.CLIENT, "messages go to friends only");
			if (text.Trim().Length == 0 || text.Length > MAX_MESSAGE)
				return Reply.Error(ErrorCode.CLIENT, "a message has 1 to " + MAX_MESSAGE + " characters");
			Dictionary<string, object> row = new Dictionary<string, object>();
			row["messageID"] = Store.NextId("message");
			row["userID"] = toUserID;
			row["fromUserID"] = u.userID;
			row["fromName"] = P.Str(u.Row, "name", string.Empty);
			row["message"] = text;
			row["read"] = false;
			row["createDate"] = Meta.Time(Meta.Now);
			other.Table("message").Add(row);
			Reply r = new Reply(s);
			r.result["code"] = 0;
			return r;
		}

		static Reply Remove(Session s, Dictionary<string, object> param)
		{
			int id = P.Int(param, "messageID");
			Dictionary<string, object> row = s.User.Find("message", "messageID", id);
			if (row == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown message " + id);
			Reply r = new Reply(s);
			r.Delete("message", row);
			r.result["code"] = 0;
			return r;
		}

		#endregion

		#region Mission help

		static List<UserState> Friends(UserState u)
		{
			List<UserState> list = new List<UserState>();
			foreach (Dictionary<string, object> row in u.Table("friend"))
			{
				UserState other = Store.Get(P.Int(row, "userID"));
				if (other != null)
					list.Add(other);
			}
			return list;
		}

		static Reply AskHelp(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int id = P.Int(param, "userMissionID");
			Dictionary<string, object> mission = u.Find("mission", "userMissionID", id);
			if (mission == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown mission " + id);
			if (P.Bool(mission, "completed") || P.Bool(mission, "askHelp"))
				return Reply.Error(ErrorCode.CLIENT, "help cannot be asked for this mission");
			Reply r = new Reply(s);
			mission["askHelp"] = true;
			r.Update("mission", mission);
			foreach (UserState friend in Friends(u))
			{
				friend.Table("missionHelp").RemoveAll(x => P.Int(x, "userMissionID") == id);
				friend.Table("missionHelp").Add(new Dictionary<string, object> { { "userMissionID", id }, { "userID", u.userID }, { "userName", P.Str(u.Row, "name", string.Empty) }, { "missionName", P.Str(mission, "name", string.Empty) }, { "helped", false } });
			}
			r.result["code"] = 0;
			return r;
		}

		static Reply CancelAskHelp(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int id = P.Int(param, "userMissionID");
			Dictionary<string, object> mission = u.Find("mission", "userMissionID", id);
			if (mission == null || !P.Bool(mission, "askHelp"))
				return Reply.Error(ErrorCode.CLIENT, "no help asked for mission " + id);
			Reply r = new Reply(s);
			mission["askHelp"] = false;
			r.Update("mission", mission);
			foreach (UserState other in Store.Users.Values)
				other.Table("missionHelp").RemoveAll(x => P.Int(x, "userMissionID") == id && P.Int(x, "userID") == u.userID);
			r.result["code"] = 0;
			return r;
		}

		/// <summary>The friend's mission the player helps (or stops helping): one step of its progress.</summary>
		static Reply Helping(Session s, Dictionary<string, object> param, bool help)
		{
			UserState u = s.User;
			int id = P.Int(param, "userMissionID");
			Dictionary<string, object> row = u.Find("missionHelp", "userMissionID", id);
			if (row == null || P.Bool(row, "helped") == help)
				return Reply.Error(ErrorCode.CLIENT, help ? "this mission cannot be helped" : "this mission was not helped");
			UserState owner = Store.Get(P.Int(row, "userID"));
			Dictionary<string, object> mission = owner == null ? null : owner.Find("mission", "userMissionID", id);
			if (mission == null || !P.Bool(mission, "askHelp"))
				return Reply.Error(ErrorCode.CLIENT, "the friend no longer asks for help");
			if (P.Bool(mission, "collected") || (help && P.Bool(mission, "completed")))
				return Reply.Error(ErrorCode.CLIENT, "the mission is already done");
			int value = Math.Max(0, P.Int(mission, "currentValue") + (help ? 1 : -1));
			mission["currentValue"] = value;
			mission["completed"] = value >= P.Int(mission, "value");
			Reply r = new Reply(s);
			row["helped"] = help;
			r.Update("missionHelp", row);
			r.result["code"] = 0;
			return r;
		}

		static Reply Help(Session s, Dictionary<string, object> param)
		{
			return Helping(s, param, true);
		}

		static Reply CancelHelp(Session s, Dictionary<string, object> param)
		{
			return Helping(s, param, false);
		}

		#endregion

		/// <summary>
		/// Facebook invitations: ids not invited before are recorded, at most fbInviteQuota a day; the
		/// reply's "invited" lists them.
		/// </summary>
		static Reply Invite(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int quota = (int)Rewards.Config("fbInviteQuota", 0);
			if (quota <= 0)
				return Reply.Error(ErrorCode.CLIENT, "invitations are closed");
			int today = u.Table("facebookInvite").FindAll(x => Meta.ReadTime(x, "inviteDate").Date == Meta.Now.Date).Count;
			List<string> fresh = new List<string>();
			foreach (object o in P.List(param, "list"))
			{
				string fbID = Convert.ToString(o);
				if (string.IsNullOrEmpty(fbID) || fresh.Contains(fbID) || u.Find("facebookInvite", "fbID", fbID) != null)
					continue;
				fresh.Add(fbID);
			}
			if (fresh.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "no one new to invite");
			if (today + fresh.Count > quota)
				return Reply.Error(ErrorCode.CLIENT, "only " + Math.Max(0, quota - today) + " more invitations today");
			Reply r = new Reply(s);
			List<object> invited = new List<object>();
			foreach (string fbID in fresh)
			{
				r.Insert("facebookInvite", new Dictionary<string, object> { { "fbID", fbID }, { "name", string.Empty }, { "invited", true }, { "inviteDate", Meta.Time(Meta.Now) } });
				invited.Add(fbID);
			}
			r["invited"] = invited;
			r.result["code"] = 0;
			return r;
		}
	}
}
