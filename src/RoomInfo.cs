using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// The "roomInfo" message: the room the player is in, with its seats.
	/// </summary>
	[Serializable]
	public class RoomInfo
	{
		[Serializable]
		public class Room
		{
			public string roomID;
			public int stageID;
			/// <summary>Others may join by random or fast join (not only by invitation).</summary>
			public bool canJoin;
			/// <summary>Others may join after the battle started.</summary>
			public bool midJoin;
			public int leader;
			public bool isStarted;
			/// <summary>The players in the room (up to four).</summary>
			public List<RoomUser> users = new List<RoomUser>();
		}

		public Room room;
		public bool isStarted;
	}
}
