// Part of the game-server stand-in: a hunting room: four seats, the lobby settings and, once
// started, the shared battle state (whose turn, who moves, the last action, the random seeds, the
// map, items used and points) that every battle message carries as "room".
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class HuntingRoom
	{
		public const int SEATS = 4;
		const int SEED_COUNT = 100;
		/// <summary>How long (ms) the mover waits for the others' replay after its turn, unless all are ready first.</summary>
		const int REPLAY_WAIT = 10000;

		public class Seat
		{
			public int userID;
			public int teamID;
			public bool ready;
			public bool midJoin;
			/// <summary>Got the battle (entered the battle scene).</summary>
			public bool inBattle;
			public int point, kill, damage, hurt, die;
			public bool moved;
			public bool moveAgain;
			/// <summary>The play of the stage this player's battle is (the stage start's userStageID).</summary>
			public int userStageID;
			/// <summary>The player's stage end was sent (result given).</summary>
			public bool ended;
			public List<object> stageHero = new List<object>();
		}

		static readonly Random random = new Random();

		public string roomID;
		public int stageID;
		public bool canJoin;
		public bool midJoin;
		public int leader;
		public bool isStarted;
		public readonly Seat[] seats = new Seat[SEATS];

		// Battle state.
		/// <summary>The stage's battle data (as the stage start gives it, without the heroes).</summary>
		public Dictionary<string, object> stageData;
		public bool acted;
		/// <summary>When the first stage end came (the others get theirs soon after).</summary>
		public DateTime endSince = DateTime.MaxValue;
		public Dictionary<string, object> endParam;
		public int messageID;
		public int actionID;
		public int userTurn;
		public int userMove;
		public string currentType = "";
		public string currentAction = "";
		public Dictionary<string, object> lastAction;
		public List<object> seed = new List<object>();
		public bool gameOver;
		/// <summary>The boss fell in the last turn: the hunt ends once everyone is ready.</summary>
		public bool bossDown;
		public readonly Dictionary<string, object> itemUse = new Dictionary<string, object>();
		public int currentMap = 1;
		/// <summary>"ready": waiting for every player's ready; "action": the mover's turn runs.</summary>
		public string phase = "ready";
		public readonly HashSet<int> readySet = new HashSet<int>();
		public bool allReadySent;
		/// <summary>The mover finished: the next turn goes to the next seat.</summary>
		public bool turnDone;
		public bool updateInfo;
		public DateTime timeOut;
		public DateTime phaseSince = DateTime.UtcNow;

		public HuntingRoom(string roomID, int stageID)
		{
			this.roomID = roomID;
			this.stageID = stageID;
		}

		public int IndexOf(int userID)
		{
			for (int i = 0; i < SEATS; i++)
				if (seats[i] != null && seats[i].userID == userID)
					return i;
			return -1;
		}

		public int FreeSeat()
		{
			for (int i = 0; i < SEATS; i++)
				if (seats[i] == null)
					return i;
			return -1;
		}

		public int Count
		{
			get
			{
				int n = 0;
				foreach (Seat s in seats)
					if (s != null)
						n++;
				return n;
			}
		}

		public IEnumerable<int> UserIDs()
		{
			foreach (Seat s in seats)
				if (s != null)
					yield return s.userID;
		}

		/// <summary>Others may come in now (random or fast join).</summary>
		public bool Joinable
		{
			get { return canJoin && FreeSeat() >= 0 && (!isStarted || midJoin) && !gameOver; }
		}

		// ---- lobby ----

		public static Dictionary<string, object> RoomUser(int userID, int teamID, bool ready, bool isLeader)
		{
			UserState user = Store.Get(userID);
			List<Dictionary<string, object>> heroes = HuntingData.TeamHeroes(user, teamID);
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["userID"] = userID;
			d["name"] = HuntingData.Name(user);
			d["level"] = HuntingData.Level(user);
			d["baseID"] = HuntingData.BaseID(user);
			d["teamID"] = teamID;
			d["cardID"] = heroes.Count > 0 ? P.Int(heroes[0], "cardID") : 0;
			d["ready"] = ready;
			d["isLeader"] = isLeader;
			return d;
		}

		/// <summary>The "roomInfo" message.</summary>
		public Dictionary<string, object> RoomInfo()
		{
			// The players in the room (the client's lobby lists them; an empty seat is no member).
			List<object> users = new List<object>();
			foreach (Seat s in seats)
				if (s != null)
					users.Add(RoomUser(s.userID, s.teamID, s.ready, s.userID == leader));
			Dictionary<string, object> room = new Dictionary<string, object>();
			room["roomID"] = roomID;
			room["stageID"] = stageID;
			room["canJoin"] = canJoin;
			room["midJoin"] = midJoin;
			room["leader"] = leader;
			room["isStarted"] = isStarted;
			room["users"] = users;
			return new Dictionary<string, object> { { "room", room }, { "isStarted", isStarted } };
		}

		// ---- battle ----

		public void NewSeed()
		{
			seed = new List<object>();
			for (int i = 0; i < SEED_COUNT; i++)
				seed.Add(random.Next(0, 100));
		}

		public int BattleCount
		{
			get
			{
				int n = 0;
				foreach (Seat s in seats)
					if (s != null && s.inBattle)
						n++;
				return n;
			}
		}

		/// <summary>The next seat in battle after from (cyclic), or from when none.</summary>
		public int NextMover(int from)
		{
			for (int k = 1; k <= SEATS; k++)
			{
				int i = (from + k) % SEATS;
				if (seats[i] != null && seats[i].inBattle)
					return i;
			}
			return from;
		}

		public int TotalPoint
		{
			get
			{
				int n = 0;
				foreach (Seat s in seats)
					if (s != null)
						n += s.point;
				return n;
			}
		}

		Dictionary<string, object> BattleUser(Seat s)
		{
			UserState user = Store.Get(s.userID);
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["userID"] = s.userID;
			d["name"] = HuntingData.Name(user);
			d["baseID"] = HuntingData.BaseID(user);
			d["point"] = s.point;
			d["moved"] = s.moved;
			d["midJoin"] = s.midJoin;
			d["isKicked"] = false;
			d["stageHero"] = s.stageHero;
			return d;
		}

		/// <summary>
		/// The shared battle state as "room"; full adds the stage data (for loading the battle).
		/// Every call is a new message: the action ids move on.
		/// </summary>
		public Dictionary<string, object> BattleRoom(bool full)
		{
			Dictionary<string, object> room = full && stageData != null ? DataSet.Copy(stageData) : new Dictionary<string, object>();
			room["roomID"] = roomID;
			room["stageID"] = stageID;
			List<object> users = new List<object>();
			foreach (Seat s in seats)
				users.Add(s == null || (!s.inBattle && !full) ? null : (object)BattleUser(s));
			room["users"] = users;
			room["seed"] = seed;
			room["newSeed"] = seed;
			room["userTurn"] = userTurn;
			room["userMove"] = userMove;
			room["currentType"] = currentType;
			room["currentAction"] = currentAction;
			Dictionary<string, object> last = lastAction != null ? new Dictionary<string, object>(lastAction) : new Dictionary<string, object>();
			last["currentMap"] = currentMap;
			room["lastAction"] = last;
			room["leader"] = leader;
			room["leaderLogic"] = false;
			room["gameOver"] = gameOver;
			room["itemUse"] = new Dictionary<string, object>(itemUse);
			room["midJoin"] = midJoin;
			room["updateInfo"] = updateInfo;
			room["canPass"] = BattleCount > 1;
			room["messageID"] = messageID;
			room["wait"] = REPLAY_WAIT;
			room["totalPoint"] = TotalPoint;
			room["oldActionID"] = actionID;
			actionID++;
			room["actionID"] = actionID;
			return room;
		}

		public string TimeOutText
		{
			get { return timeOut.ToString("o"); }
		}
	}
}
