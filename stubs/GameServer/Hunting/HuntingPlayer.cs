// Part of the game-server stand-in: a player of the hunting socket: the connection signed in as
// the user, the team and boss last chosen, the room sat in, the invitations received and the rooms
// created today.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class HuntingPlayer
	{
		public int userID;
		public HuntingSocket socket;
		/// <summary>The session token the player signed in with (for the stage start/end).</summary>
		public string token;
		public int teamID;
		public int stageID;
		public HuntingRoom room;
		/// <summary>Invitations: roomID -> the inviting user.</summary>
		public readonly Dictionary<string, int> invites = new Dictionary<string, int>();

		public UserState User
		{
			get { return Store.Get(userID); }
		}

		/// <summary>Rooms created on createdDay, per stage.</summary>
		public DateTime createdDay;
		public readonly Dictionary<int, int> created = new Dictionary<int, int>();

		/// <summary>Rooms the player may still create today at the stage.</summary>
		public int RemainTimes(int stageID)
		{
			Dictionary<string, object> boss = HuntingData.Boss(stageID);
			int limit = boss != null ? P.Int(boss, "dailyRooms", 3) : 0;
			int used;
			if (createdDay != DateTime.UtcNow.Date || !created.TryGetValue(stageID, out used))
				used = 0;
			return Math.Max(0, limit - used);
		}

		public void CountCreated(int stageID)
		{
			if (createdDay != DateTime.UtcNow.Date)
			{
				createdDay = DateTime.UtcNow.Date;
				created.Clear();
			}
			int used;
			created.TryGetValue(stageID, out used);
			created[stageID] = used + 1;
		}

		public void Send(string type, Dictionary<string, object> data)
		{
			if (socket != null)
				socket.Push(type, data);
		}
	}
}
