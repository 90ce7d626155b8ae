using System;
using SmartCity.Socket.Data;

/// <summary>
/// A room invitation as the invitation list shows it: the friend who invited (name, rank, lead
/// hero) and the room to join.
/// </summary>
public class UIHuntingFriendInvitationData
{
	public string friendName { get; private set; }
	public int rank { get; private set; }
	public int friendUserID { get; private set; }
	public int cardID { get; private set; }
	public string invitationRoomID { get; private set; }
	public int stageID { get; private set; }

	public UIHuntingFriendInvitationData(InviteList.Invite invite)
	{
		invitationRoomID = invite.roomID ?? string.Empty;
		stageID = invite.stageID;
		RoomUser user = invite.user ?? new RoomUser();
		friendName = user.name ?? string.Empty;
		rank = user.level;
		friendUserID = user.userID;
		cardID = user.cardID;
	}
}
