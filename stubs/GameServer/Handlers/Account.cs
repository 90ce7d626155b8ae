// Part of the game-server stand-in: "acc": rename (name, or the shown title), base (the in-game base),
// link (email + password to sign in on another device); linking the sign-in services is refused.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public static class AccountHandlers
	{
		public static void Register()
		{
			Handlers.Register("acc", "rename", Rename);
			Handlers.Register("acc", "base", ChangeBase);
			Handlers.Register("acc", "link", Link);
			foreach (string service in new string[] { "fbLink", "googleLink", "sinaLink" })
				Handlers.Register("acc", service, (s, p) => Reply.Error(ErrorCode.WRONG_LOGIN, "sign-in service not available"));
		}

		public static string Hash(string password)
		{
			using (SHA256 sha = SHA256.Create())
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
		}

		/// <summary>Undoes the client's Common.Escape (%XX and %uXXXX).</summary>
		static string Unescape(string text)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				int code;
				if (text[i] == '%' && i + 5 < text.Length && text[i + 1] == 'u' && int.TryParse(text.Substring(i + 2, 4), System.Globalization.NumberStyles.HexNumber, null, out code))
				{
					sb.Append((char)code);
					i += 5;
				}
				else if (text[i] == '%' && i + 2 < text.Length && int.TryParse(text.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out code))
				{
					sb.Append((char)code);
					i += 2;
				}
				else
					sb.Append(text[i]);
			}
			return sb.ToString();
		}

		static Reply Rename(Session s, Dictionary<string, object> p)
		{
			Reply r = new Reply(s);
			Dictionary<string, object> row = r.UserRow();
			if (P.Has(p, "titleID"))
			{
				int titleID = P.Int(p, "titleID");
				if (titleID != 0 && s.User.Find("userTitle", "titleID", titleID) == null)
					return Reply.Error(ErrorCode.CLIENT, "title not owned");
				row["title"] = titleID;
			}
			else
			{
				string name = Unescape(P.Str(p, "name", string.Empty)).Trim();
				if (name.Length == 0 || name.Length > 24)
					return Reply.Error(ErrorCode.CLIENT, "bad name");
				foreach (UserState other in Store.Users.Values)
					if (other != s.User && string.Equals(P.Str(other.Row, "name"), name, StringComparison.OrdinalIgnoreCase))
						return Reply.Error(ErrorCode.NAME_USED, "name already used");
				row["name"] = name;
				row["nickname"] = name;
			}
			r.Update("user", row);
			r.result["code"] = 1;
			return r;
		}

		static Reply ChangeBase(Session s, Dictionary<string, object> p)
		{
			int baseID = P.Int(p, "baseID");
			if (s.User.Find("userBase", "baseID", baseID) == null)
				return Reply.Error(ErrorCode.CLIENT, "base not owned");
			Reply r = new Reply(s);
			Dictionary<string, object> row = r.UserRow();
			row["ingameBase"] = baseID;
			r.Update("user", row);
			r.result["code"] = 1;
			return r;
		}

		static Reply Link(Session s, Dictionary<string, object> p)
		{
			string email = P.Str(p, "userEmail", string.Empty).Trim().ToLowerInvariant();
			string password = P.Str(p, "userPass", string.Empty);
			if (email.Length < 3 || !email.Contains("@") || password.Length == 0)
				return Reply.Error(ErrorCode.CLIENT, "bad email or password");
			foreach (UserState other in Store.Users.Values)
				if (other != s.User && other.email == email)
					return Reply.Error(ErrorCode.ALREADY_LINKED, "email already linked");
			if (!string.IsNullOrEmpty(s.User.email) && s.User.email != email)
				return Reply.Error(ErrorCode.ALREADY_LINKED, "account already linked");
			s.User.email = email;
			s.User.password = Hash(password);
			Reply r = new Reply(s);
			Dictionary<string, object> account = s.User.Find("userAccount", "userID", s.userID);
			if (account == null)
				account = new Dictionary<string, object> { { "userID", s.userID }, { "fbID", string.Empty }, { "googleID", string.Empty }, { "sinaID", string.Empty } };
			account["email"] = email;
			r.Update("userAccount", account);
			r.result["code"] = 1;
			return r;
		}
	}
}
