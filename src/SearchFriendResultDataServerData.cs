using System;
using System.Collections.Generic;

/// <summary>A player found by id in the friend search, and how they relate to the player.</summary>
public class SearchFriendResultDataServerData
{
	public enum FriendType
	{
		// Not related yet: a request can be sent.
		Stranger,
		Myself,
		AlreadyFriend,
		HeRequestedMe,
		MeRequestedHim,
		NoThisUser
	}

	public FriendType type = FriendType.Stranger;
	public UserReturnData user;
	public BagHeroes card;

	public SearchFriendResultDataServerData(UserReturnData user, BagHeroes card)
	{
		this.user = user ?? new UserReturnData();
		this.card = card;
	}
}
