using System;
using System.Collections.Generic;

/// <summary>The user as a reply describes it (login, friend search).</summary>
[Serializable]
public class UserReturnData
{
	public int userID;
	public string name = string.Empty;
	public string secret = string.Empty;
	public int level;
	public string lastLoginDate = string.Empty;
}
