using System;
using System.Collections.Generic;

namespace SmartCity.Socket.Data
{
	/// <summary>
	/// The "districtInfo" (and "huntingBoss") message: the hunting bosses open now and the
	/// player's counts for the district.
	/// </summary>
	[Serializable]
	public class DistrictInfo
	{
		[Serializable]
		public class HuntingBoss
		{
			public int stageID;
			public long startTime;
			public long endTime;
		}

		public List<HuntingBoss> huntingBoss = new List<HuntingBoss>();
		/// <summary>Rooms the player may still create today.</summary>
		public int remainTimes;
		/// <summary>Invitations waiting for the player.</summary>
		public int inviteCount;
		/// <summary>Open rooms that can be joined.</summary>
		public int roomCount;
	}
}
