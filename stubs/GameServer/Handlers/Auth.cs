// Part of the game-server stand-in: "reg" (register) and "auth" (authorization, token, login by email;
// the sign-in services fb/google/sina/brisavio are refused: the stand-in has none).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class AuthHandlers
	{
		public static void Register()
		{
			Handlers.RegisterOpen("reg", "register", MemberRegister);
			Handlers.RegisterOpen("auth", "authorization", Authorization);
			Handlers.RegisterOpen("auth", "token", Token);
			Handlers.RegisterOpen("auth", "login", Login);
			foreach (string service in new string[] { "fbLogin", "googleLogin", "sinaLogin", "brisavioLogin" })
				Handlers.RegisterOpen("auth", service, (s, p) => Reply.Error(ErrorCode.WRONG_LOGIN, "sign-in service not available"));
		}

		static Reply MemberRegister(Session s, Dictionary<string, object> p)
		{
			string name = P.Str(p, "name", string.Empty).Trim();
			if (name.Length == 0)
				return Reply.Error(ErrorCode.CLIENT, "name missing");
			UserState user = NewUser.Create(name, P.Str(p, "device", string.Empty));
			Reply r = new Reply(s);
			r["userID"] = user.userID;
			r["secret"] = user.secret;
			r.result["code"] = 1;
			return r;
		}

		/// <summary>Step 1 of login: user id + secret give a one-time authorization code.</summary>
		static Reply Authorization(Session s, Dictionary<string, object> p)
		{
			UserState user = Store.Get(P.Int(p, "userID"));
			if (user == null)
				return Reply.Error(ErrorCode.USER_NOT_FOUND, "user not found");
			if (user.secret != P.Str(p, "userSecret"))
				return Reply.Error(ErrorCode.WRONG_LOGIN, "wrong secret");
			user.device = P.Str(p, "device", user.device);
			Reply r = new Reply(s);
			r["authorization"] = Sessions.NewAuthorization(user.userID);
			r.result["code"] = 1;
			return r;
		}

		/// <summary>Step 2: the authorization (header) gives the session token and the whole state as sync.</summary>
		static Reply Token(Session s, Dictionary<string, object> p)
		{
			int userID = Sessions.TakeForToken(s.authorization, P.Int(p, "userID"));
			if (userID == 0 || (P.Has(p, "userID") && P.Int(p, "userID") != userID))
				return Reply.Error(ErrorCode.RELOGIN, "authorization invalid");
			return LoggedIn(userID, false);
		}

		static Reply Login(Session s, Dictionary<string, object> p)
		{
			string email = P.Str(p, "email", string.Empty).Trim().ToLowerInvariant();
			string password = P.Str(p, "password", string.Empty);
			UserState found = null;
			foreach (UserState user in Store.Users.Values)
				if (!string.IsNullOrEmpty(user.email) && user.email == email)
					found = user;
			if (found == null || found.password != AccountHandlers.Hash(password))
				return Reply.Error(ErrorCode.WRONG_LOGIN, "wrong email or password");
			found.device = P.Str(p, "device", found.device);
			return LoggedIn(found.userID, true);
		}

		/// <summary>A new token for the user and the full sync (withUser: also the credentials, for a login on a new device).</summary>
		static Reply LoggedIn(int userID, bool withUser)
		{
			UserState user = Store.Get(userID);
			DateTime expire;
			Session session = new Session { userID = userID, User = user };
			session.token = Sessions.NewToken(userID, out expire);
			Reply r = new Reply(session);
			r["token"] = session.token;
			r["expire"] = Reply.Time(expire);
			r["userID"] = userID;
			if (withUser)
			{
				Dictionary<string, object> row = user.Row;
				r["user"] = new Dictionary<string, object> { { "userID", userID }, { "name", P.Str(row, "name") }, { "secret", user.secret } };
			}
			user.memo["lastLoginDate"] = Reply.Time(DateTime.Now);
			Rewards.Stamina(user);
			FullSync.Fill(r);
			// The download packs of the data set; the client fetches the files it does not hold yet.
			List<object> packs = new List<object>();
			foreach (Dictionary<string, object> resource in DataSet.Table("resource"))
				if (!packs.Contains(P.Int(resource, "packID")))
					packs.Add(P.Int(resource, "packID"));
			r["dlc"] = packs;
			object play;
			if (user.memo.TryGetValue(StageHandlers.PLAY, out play))
				r["lastResult"] = ((StageHandlers.Play)play).stage;
			r.result["code"] = 1;
			return r;
		}
	}
}
