// Part of the game-server stand-in: authorization codes and session tokens (random, in memory).
// A user holds one token at a time: a new login ends the older session.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class Sessions
	{
		public static readonly TimeSpan TokenLife = TimeSpan.FromHours(12);

		class Grant
		{
			public int userID;
			public DateTime expire;
		}

		static readonly Dictionary<string, Grant> authorizations = new Dictionary<string, Grant>();
		static readonly Dictionary<string, Grant> tokens = new Dictionary<string, Grant>();
		// Every token ever given (also ended ones) -> its user: a client renewing its login sends its old token.
		static readonly Dictionary<string, int> issued = new Dictionary<string, int>();

		static string NewCode()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>A one-time authorization code for userID (exchanged for a token).</summary>
		public static string NewAuthorization(int userID)
		{
			string code = NewCode();
			authorizations[code] = new Grant { userID = userID, expire = DateTime.UtcNow.AddMinutes(10) };
			return code;
		}

		/// <summary>The user of an authorization code (used up), or 0.</summary>
		public static int TakeAuthorization(string code)
		{
			Grant g;
			if (string.IsNullOrEmpty(code) || !authorizations.TryGetValue(code, out g))
				return 0;
			authorizations.Remove(code);
			return g.expire > DateTime.UtcNow ? g.userID : 0;
		}

		/// <summary>
		/// The user of the authorization header of a token request: an authorization code (used up), or,
		/// from a client that still holds a token of that user (it sends its token in place of the code),
		/// the user's pending authorization code (used up). 0 if neither.
		/// </summary>
		public static int TakeForToken(string header, int userID)
		{
			int user = TakeAuthorization(header);
			if (user != 0)
				return user;
			int owner;
			if (string.IsNullOrEmpty(header) || !issued.TryGetValue(header, out owner) || owner != userID)
				return 0;
			foreach (KeyValuePair<string, Grant> pair in authorizations)
				if (pair.Value.userID == userID)
					return TakeAuthorization(pair.Key);
			return 0;
		}

		/// <summary>A new session token for userID; older tokens of the user end.</summary>
		public static string NewToken(int userID, out DateTime expire)
		{
			List<string> old = new List<string>();
			foreach (KeyValuePair<string, Grant> pair in tokens)
				if (pair.Value.userID == userID)
					old.Add(pair.Key);
			foreach (string t in old)
				tokens.Remove(t);
			string token = NewCode();
			expire = DateTime.UtcNow.Add(TokenLife);
			tokens[token] = new Grant { userID = userID, expire = expire };
			issued[token] = userID;
			return token;
		}

		/// <summary>The session of a valid token, or null.</summary>
		public static Session ByToken(string token)
		{
			Grant g;
			if (string.IsNullOrEmpty(token) || !tokens.TryGetValue(token, out g) || g.expire <= DateTime.UtcNow)
				return null;
			UserState user = Store.Get(g.userID);
			if (user == null)
				return null;
			return new Session { userID = g.userID, User = user, token = token };
		}

		/// <summary>The user of a valid token, or 0 (for the socket server).</summary>
		public static int UserOf(string token)
		{
			Session s = ByToken(token);
			return s == null ? 0 : s.userID;
		}
	}
}
