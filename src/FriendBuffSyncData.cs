using System;
using System.Collections.Generic;

/// <summary>A buff sent between friends (fromUserID to userID) and when.</summary>
[Serializable]
public class FriendBuffSyncData
{
	public int fromUserID;
	public int userID;
	public string date = string.Empty;
}
