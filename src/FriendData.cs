using System;
using System.Collections.Generic;

/// <summary>A friend (or another player shown as friend, partner or foreigner) with the hero card they lend.</summary>
[Serializable]
public class FriendData
{
	public int userID;
	public string name = string.Empty;
	public int level;
	public int teamID;
	public bool isFriend;
	public string lastLoginDate = string.Empty;
	public BagHeroes card;
	public FriendData()
	{
	}
	
	/// <summary>A copy; the card is copied too.</summary>
	public FriendData(FriendData origin)
	{
		if (origin == null)
			return;
		userID = origin.userID;
		name = origin.name;
		level = origin.level;
		teamID = origin.teamID;
		isFriend = origin.isFriend;
			lastLoginDate = origin.lastLoginDate;
		card = origin.card == null ? null : origin.card.Clone();
	}
}
