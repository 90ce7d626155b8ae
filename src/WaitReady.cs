using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// A short room notice ("isKicked", "roomClosed"): which room and, for a kick, who.
	/// </summary>
	[Serializable]
	public class WaitReady
	{
		public string roomID;
		public int userID;
	}
}
