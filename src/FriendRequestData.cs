using System;
using System.Collections.Generic;

/// <summary>A friend request: sent by requestUserID to userID.</summary>
[Serializable]
public class FriendRequestData
{
	public int friendRequestID;
	public int userID;
	public int requestUserID;
	public string name = string.Empty;
	public int level;
	public string requestDate = string.Empty;
	public BagHeroes card;

	public FriendRequestData()
	{
	}

	/// <summary>A copy; the card is copied too.</summary>
	public FriendRequestData(FriendRequestData origin)
	{
		if (origin == null)
			return;
		friendRequestID = origin.friendRequestID;
		userID = origin.userID;
		requestUserID = origin.requestUserID;
		name = origin.name;
		level = origin.level;
		requestDate = origin.requestDate;
		card = origin.card == null ? null : origin.card.Clone();
	}
}
