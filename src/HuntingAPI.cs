using System;
using System.Collections.Generic;
using UnityEngine;
using SmartCity.Socket.Data;

/// <summary>
/// The hunting lobby requests, each sent over the hunting socket when created; its callback gets
/// the parsed answer on the main thread.
/// </summary>
public static class HuntingAPI
{
	/// <summary>
	/// The lobby of a hunting stage (district counts).
	/// </summary>
	public class GetLobby
	{
		public GetLobby(UIStageData stageData, Action<LobbyInfo> callback)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("stageID", stageData.stageId);
			SocketController.instance.emit(SocketRequest.getLobby, SocketResultType.lobbyInfo, param, data =>
			{
				if (callback != null)
				{
					callback(JsonUtility.FromJson<LobbyInfo>(data));
				}
			});
		}
	}

	/// <summary>
	/// Opens a room with the given team. isFast: a quick battle room (started at once);
	/// canJoin: others may join without invitation; midJoin: others may join after the start.
	/// </summary>
	public class CreateRoom
	{
		public CreateRoom(bool isFast, bool canJoin, bool midJoin, int teamID, Action<RoomInfo> callback)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("fast", isFast);
			param.Add("canJoin", canJoin);
			param.Add("midJoin", midJoin);
			param.Add("teamID", teamID);
			SocketController.instance.emit(SocketRequest.newRoom, SocketResultType.roomInfo, param, data =>
			{
				if (callback != null)
				{
					callback(JsonUtility.FromJson<RoomInfo>(data));
				}
			});
		}
	}

	/// <summary>
	/// Joins a room with the given team; an empty roomID joins a random open room.
	/// </summary>
	public class JoinRoom
	{
		public JoinRoom(int teamID, string roomID, Action<RoomInfo> callback)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("roomID", roomID ?? string.Empty);
			param.Add("teamID", teamID);
			SocketController.instance.emit(SocketRequest.joinRoom, SocketResultType.roomInfo, param, data =>
			{
				if (callback != null)
				{
					callback(JsonUtility.FromJson<RoomInfo>(data));
				}
			});
		}
	}

	/// <summary>
	/// The room invitations waiting for the player.
	/// </summary>
	public class GetInvitation
	{
		public GetInvitation(Action<List<UIHuntingFriendInvitationData>> callback)
		{
			SocketController.instance.emit(SocketRequest.getInvite, SocketResultType.inviteList, null, data =>
			{
				InviteList list = JsonUtility.FromJson<InviteList>(data);
				List<UIHuntingFriendInvitationData> invitations = new List<UIHuntingFriendInvitationData>();
				if (list != null && list.invites != null)
				{
					foreach (InviteList.Invite invite in list.invites)
					{
						if (invite != null)
						{
							invitations.Add(new UIHuntingFriendInvitationData(invite));
						}
					}
				}
				if (callback != null)
				{
					callback(invitations);
				}
			});
		}
	}

	/// <summary>
	/// Invites a friend to the player's room; the callback gets the invited friend.
	/// </summary>
	public class InviteFriend
	{
		public InviteFriend(UIFriendData friendData, Action<RoomUser> callback)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("userID", (int)friendData.userID);
			SocketController.instance.emit(SocketRequest.invite, SocketResultType.friendInvite, param, data =>
			{
				if (callback != null)
				{
					callback(JsonUtility.FromJson<RoomUser>(data));
				}
			});
		}
	}
}
