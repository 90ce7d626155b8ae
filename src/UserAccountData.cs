using System;
using System.Collections.Generic;

/// <summary>The logins linked to the account.</summary>
[Serializable]
public class UserAccountData
{
	public int userID;
	public string email = string.Empty;
	public string fbID = string.Empty;
	public string googleID = string.Empty;
	public string sinaID = string.Empty;
}
