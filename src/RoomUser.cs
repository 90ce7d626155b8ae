using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// A player in a hunting room (or one just invited to it), as the socket server sends it.
	/// </summary>
	[Serializable]
	public class RoomUser
	{
		public int userID;
		public string name;
		public int level;
		public int baseID;
		public int teamID;
		/// <summary>Card id of the first hero of the player's team, for the slot icon.</summary>
		public int cardID;
		public bool ready;
		public bool isLeader;
	}
}
