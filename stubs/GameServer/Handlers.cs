// Part of the game-server stand-in: the handler registry and the routing of a request to it
// (path + action), with the token check. See the API comment at the top of Server.cs.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class Handlers
	{
		class Entry
		{
			public Func<Session, Dictionary<string, object>, Reply> handler;
			public bool open;
		}

		static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

		/// <summary>A handler for path + action that needs a valid token.</summary>
		public static void Register(string path, string action, Func<Session, Dictionary<string, object>, Reply> handler)
		{
			entries[path + "|" + action] = new Entry { handler = handler, open = false };
		}

		/// <summary>A handler for path + action that needs no token (register, logins).</summary>
		public static void RegisterOpen(string path, string action, Func<Session, Dictionary<string, object>, Reply> handler)
		{
			entries[path + "|" + action] = new Entry { handler = handler, open = true };
		}

		public static Reply Dispatch(string path, string authorization, Dictionary<string, object> param)
		{
			if (param == null)
				return Reply.Error(ErrorCode.CLIENT, "bad request");
			string action = P.Str(param, "action", string.Empty);
			Entry entry;
			if (!entries.TryGetValue(path + "|" + action, out entry) && !entries.TryGetValue(path + "|*", out entry))
				return Reply.Error(ErrorCode.CLIENT, "unknown request " + path + "/" + action);
			lock (Store.Lock)
			{
				Session session = Sessions.ByToken(authorization);
				if (session == null)
				{
					if (!entry.open)
						return Reply.Error(ErrorCode.RELOGIN, "not logged in");
					session = new Session();
				}
				session.authorization = authorization;
				Reply reply = entry.handler(session, param);
				if (reply == null)
					reply = Reply.Error(ErrorCode.PROCESSING, "no reply");
				return reply;
			}
		}
	}
}
