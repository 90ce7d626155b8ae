using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// The "roomCount" push: how many open rooms a hunting stage has now.
	/// </summary>
	[Serializable]
	public class RoomCount
	{
		public int stageID;
		public int roomCount;
	}
}
