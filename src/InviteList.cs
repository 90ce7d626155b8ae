using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// The "inviteList" message: the room invitations waiting for the player.
	/// </summary>
	[Serializable]
	public class InviteList
	{
		[Serializable]
		public class Invite
		{
			public string roomID;
			public int stageID;
			/// <summary>The friend who invited.</summary>
			public RoomUser user;
		}

		public List<Invite> invites = new List<Invite>();
	}
}
