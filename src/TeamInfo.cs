using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// The "teamInfo" message answering init: the signed-in player and the room they are still
	/// in, if any (empty roomID when none).
	/// </summary>
	[Serializable]
	public class TeamInfo
	{
		public int userID;
		public int teamID;
		public string roomID;
	}
}
