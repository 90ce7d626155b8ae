using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// The "lobbyInfo" message: the lobby of one hunting stage with the player's district counts.
	/// </summary>
	[Serializable]
	public class LobbyInfo
	{
		public int stageID;
		public DistrictInfo districtInfo;
	}
}
