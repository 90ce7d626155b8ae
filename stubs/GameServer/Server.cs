// Part of the game-server stand-in: the HTTP core (listener, decrypt/parse, routing, reply).
//
// API for the handler files (GS1/GS2/GS3):
//   * A handler file is a static class in namespace GameServer whose name ends in "Handlers"
//     (e.g. HeroHandlers in Handlers/MetaHero.cs) with   public static void Register()
//     Server.Start calls every such Register() (found by reflection), so no other file needs editing.
//   * Handlers.Register(string path, string action, Func<Session, Dictionary<string, object>, Reply> handler)
//       path = SCServer.ServerPath value (e.g. "hero"), action = the request's "action" value (e.g. "favourite");
//       "" for requests without an action (sync), "*" for any action of the path not registered by name.
//     Handlers.RegisterOpen(path, action, handler): same, but the request needs no token (reg, auth);
//       there session.User is null and session.authorization holds the header.
//     Handlers with a token get session.User (UserState) and session.userID; all handlers run under
//     the lock Store.Lock (the socket server takes it too when it touches state).
//   * The socket server: Sessions.UserOf(token) gives the user of a session token (0: none); take Store.Lock
//     around any state access.
//   * Request fields: P.Int(param, "bagID"), P.Str(param, "name"), P.Bool(...), P.List(param, "list"),
//     P.IntList(param, "list") (numbers or {"bagID":n} rows, see P.cs).
//   * Replies (Reply.cs): Reply r = new Reply(session);  r.result["key"] = value;  r["token"] = ... (top level);
//     return Reply.Error(code, message) when the state refuses (ErrorCode.cs has the codes).
//     State changes go through the reply so the client's DB follows (sync):
//       r.Insert(table, row)   adds the row to the user's table and to sync insertData
//       r.Update(table, row)   the row (already changed in place, or a new row replacing the one with its key)
//                              goes to sync updateData
//       r.Delete(table, row)   removes the row and puts it in sync deleteData
//       r.Replace(table, rows) sync {action:"replace", data:rows} (whole table, e.g. a data-set table)
//       r.UserRow()            the player's "user" row; after changing it call r.Update("user", r.UserRow())
//       r.InsertPlain(table, value)  for tables of plain values (userCardHistory)
//   * Rewards.cs: Give / Spend / NewHero / NewEquip / AddUserExp / AddHeroExp / HeroStats / Stamina (see its top comment).
//   * FullSync.Parts (FullSync.cs): extra parts of the login sync; SyncHandlers.Items["friend"] = (session, reply) => ...
//     fills a "sync" request item (the client's sync path asks for items: "friend", "friendMore", "stageRank").
//   * State (Store.cs, UserState.cs): Store.Users (userID -> UserState); UserState.Table(name) = List<Dictionary<string, object>>
//     keyed like the client's DB tables (DBStore key fields); UserState.Find(table, key, value);
//     Store.NextId(table) gives fresh ids. Data set (DataSet.cs): DataSet.Table(name) (read-only rows from Data/<name>.json),
//     DataSet.Find(table, key, value).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using MiniJSON;

namespace GameServer
{
	public static class Server
	{
		static HttpListener listener;

		public static void Start(string url)
		{
			foreach (Type type in typeof(Server).Assembly.GetTypes())
			{
				if (type == typeof(Handlers) || !type.Name.EndsWith("Handlers"))
					continue;
				MethodInfo register = type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
				if (register != null)
					register.Invoke(null, null);
			}
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		static void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
			}
		}

		static void Answer(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.Trim('/');
			byte[] bytes;
			string contentType = "application/json";
			try
			{
				if (path == "dl" || path.StartsWith("dl/"))
				{
					string file = ctx.Request.QueryString["file"];
					bytes = DownloadHandlers.File(file ?? (path.Length > 3 ? path.Substring(3) : string.Empty));
					contentType = "application/octet-stream";
				}
				else
				{
					string body;
					using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
						body = reader.ReadToEnd();
					string raw = HttpUtility.ParseQueryString(body)["param"];
					Dictionary<string, object> param = null;
					if (!string.IsNullOrEmpty(raw))
						param = Json.Deserialize(Crypto.Decrypt(raw, Crypto.SettingKey())) as Dictionary<string, object>;
					Reply reply = Handlers.Dispatch(path, ctx.Request.Headers["authorization"], param);
					bytes = Encoding.UTF8.GetBytes(reply.ToJson());
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[" + path + "] " + e);
				bytes = Encoding.UTF8.GetBytes(Reply.Error(ErrorCode.PROCESSING, e.Message).ToJson());
			}
			if (bytes == null)
			{
				ctx.Response.StatusCode = 404;
				bytes = new byte[0];
			}
			try
			{
				ctx.Response.ContentType = contentType;
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}
	}
}
