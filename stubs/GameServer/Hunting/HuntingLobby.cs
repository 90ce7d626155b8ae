// Part of the game-server stand-in: the hunting lobby requests: sign in, district and lobby
// counts, creating, finding and joining rooms, teams, invitations, ready, kicks, leaving and the
// battle start.
using System;
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>
	/// Init binds the socket to the player once the token's user matches the userID sent, and
	/// creates the player record if none exists; Handle then routes the other requests by name and
	/// returns false only for names it does not know. Rooms live in HuntingServer.rooms, and each
	/// player's room, teamID, stageID and invites are kept in step with the room's seats by Sit,
	/// Kick, Leave and Close. Joining, leaving and kicking send the new roomInfo to the room's
	/// members and a roomCount to players viewing that stage's lobby without a room, and
	/// StartBattle hands the room to HuntingBattle.
	/// </summary>
	public static class HuntingLobby
	{
		static int roomCounter;

		static Dictionary<string, HuntingRoom> rooms
		{
			get { return HuntingServer.rooms; }
		}

		static void Error(HuntingPlayer player, string message)
		{
			player.Send("error", new Dictionary<string, object> { { "code", ErrorCode.CLIENT }, { "message", message } });
		}

		/// <summary>init {userID, token} -> teamInfo {userID, teamID, roomID}.</summary>
		public static void Init(HuntingSocket socket, Dictionary<string, object> data)
		{
			int userID = Sessions.UserOf(P.Str(data, "token"));
			if (userID == 0 || userID != P.Int(data, "userID"))
			{
				HuntingServer.Error(socket, ErrorCode.RELOGIN, "invalid token");
				return;
			}
			HuntingPlayer player;
			if (!HuntingServer.players.TryGetValue(userID, out player))
			{
				player = new HuntingPlayer { userID = userID };
				HuntingServer.players[userID] = player;
			}
			if (player.socket != null && player.socket != socket)
				player.socket.player = null;
			player.socket = socket;
			player.token = P.Str(data, "token");
			socket.player = player;
			if (player.teamID == 0 || HuntingData.TeamHeroes(player.User, player.teamID).Count == 0)
				player.teamID = HuntingData.FirstTeam(player.User);
			player.Send("teamInfo", new Dictionary<string, object> {
				{ "userID", userID }, { "teamID", player.teamID }, { "roomID", player.room != null ? player.room.roomID : "" } });
		}

		public static bool Handle(HuntingPlayer player, string request, Dictionary<string, object> data)
		{
			switch (request)
			{
			case "getDistrict":
				player.Send("districtInfo", District(player, 0));
				return true;
			case "getLobby":
				GetLobby(player, data);
				return true;
			case "newRoom":
				NewRoom(player, data);
				return true;
			case "joinRoom":
				JoinRoom(player, data);
				return true;
			case "changeTeam":
				ChangeTeam(player, data);
				return true;
			case "invite":
				Invite(player, data);
				return true;
			case "getInvite":
				player.Send("inviteList", Invites(player));
				return true;
			case "quitRoom":
				if (player.room == null)
					Error(player, "not in a room");
				else
					Leave(player, true);
				return true;
			case "kickPlayer":
				Kick(player, data);
				return true;
			case "ready":
				// A battle's ready (with its messageID) after the player left that battle: nothing to do.
				if (!P.Has(data, "messageID"))
					Ready(player);
				return true;
			case "startBattle":
				StartBattle(player);
				return true;
			case "endBattle":
			case "action":
			case "move":
			case "changeMap":
			case "heroSkill":
			case "changeHero":
			case "useItem":
			case "monster":
			case "pass":
			case "continue":
			case "msg":
			case "emoji":
			case "mark":
				// Battle messages of a player no longer in that battle (kicked, left, or the battle
				// ended and its room closed): they have no battle to go to.
				return true;
			}
			return false;
		}

		static int OpenRooms(int stageID)
		{
			int n = 0;
			foreach (HuntingRoom room in rooms.Values)
				if ((stageID == 0 || room.stageID == stageID) && room.Joinable)
					n++;
			return n;
		}

		/// <summary>DistrictInfo: the open bosses and the player's counts (for one stage, or all with 0).</summary>
		public static Dictionary<string, object> District(HuntingPlayer player, int stageID)
		{
			int inviteCount = 0;
			foreach (string roomID in player.invites.Keys)
				if (rooms.ContainsKey(roomID) && (stageID == 0 || rooms[roomID].stageID == stageID))
					inviteCount++;
			// Without a stage: the boss last looked at, else the first open one.
			int remainStage = stageID != 0 ? stageID : player.stageID;
			List<object> bosses = HuntingData.OpenBosses();
			if (remainStage == 0 && bosses.Count > 0)
				remainStage = P.Int((Dictionary<string, object>)bosses[0], "stageID");
			int remain = player.RemainTimes(remainStage);
			return new Dictionary<string, object> {
				{ "huntingBoss", bosses }, { "remainTimes", remain },
				{ "inviteCount", inviteCount }, { "roomCount", OpenRooms(stageID) } };
		}

		static void GetLobby(HuntingPlayer player, Dictionary<string, object> data)
		{
			int stageID = P.Int(data, "stageID");
			if (HuntingData.Boss(stageID) == null)
			{
				Error(player, "no hunting boss " + stageID);
				return;
			}
			player.stageID = stageID;
			player.Send("lobbyInfo", new Dictionary<string, object> { { "stageID", stageID }, { "districtInfo", District(player, stageID) } });
		}

		/// <summary>Tells the players looking at the stage's lobby how many rooms are open.</summary>
		static void RoomCount(int stageID)
		{
			Dictionary<string, object> count = new Dictionary<string, object> { { "stageID", stageID }, { "roomCount", OpenRooms(stageID) } };
			foreach (HuntingPlayer p in HuntingServer.players.Values)
				if (p.stageID == stageID && p.room == null)
					p.Send("roomCount", count);
		}

		/// <summary>Checks the team and the boss before the player takes a seat.</summary>
		static bool CanSit(HuntingPlayer player, int stageID, int teamID)
		{
			if (player.room != null)
			{
				Error(player, "already in a room");
				return false;
			}
			if (HuntingData.TeamHeroes(player.User, teamID).Count == 0)
			{
				Error(player, "unknown or empty team " + teamID);
				return false;
			}
			if (!HuntingData.IsOpen(stageID))
			{
				Error(player, "the boss is not open");
				return false;
			}
			return true;
		}

		static void Sit(HuntingPlayer player, HuntingRoom room, int teamID)
		{
			int seat = room.FreeSeat();
			room.seats[seat] = new HuntingRoom.Seat { userID = player.userID, teamID = teamID, midJoin = room.isStarted };
			player.room = room;
			player.teamID = teamID;
			player.invites.Remove(room.roomID);
		}

		static void NewRoom(HuntingPlayer player, Dictionary<string, object> data)
		{
			int teamID = P.Int(data, "teamID");
			if (!CanSit(player, player.stageID, teamID))
				return;
			if (P.Bool(data, "fast"))
			{
				foreach (HuntingRoom open in rooms.Values)
				{
					if (open.stageID == player.stageID && open.Joinable)
					{
						Join(player, open, teamID);
						return;
					}
				}
			}
			if (player.RemainTimes(player.stageID) <= 0)
			{
				Error(player, "no rooms left today");
				return;
			}
			player.CountCreated(player.stageID);
			roomCounter++;
			HuntingRoom room = new HuntingRoom("R" + roomCounter + "-" + Guid.NewGuid().ToString("N").Substring(0, 6), player.stageID);
			room.canJoin = P.Bool(data, "fast") || P.Bool(data, "canJoin");
			room.midJoin = P.Bool(data, "fast") || P.Bool(data, "midJoin");
			room.leader = player.userID;
			rooms[room.roomID] = room;
			Sit(player, room, teamID);
			player.Send("roomInfo", room.RoomInfo());
			RoomCount(room.stageID);
		}

		static void Join(HuntingPlayer player, HuntingRoom room, int teamID)
		{
			Sit(player, room, teamID);
			Dictionary<string, object> info = room.RoomInfo();
			player.Send("roomInfo", info);
			HuntingServer.SendRoom(room, "roomInfo", info, player.userID);
			RoomCount(room.stageID);
		}

		static void JoinRoom(HuntingPlayer player, Dictionary<string, object> data)
		{
			int teamID = P.Int(data, "teamID");
			string roomID = P.Str(data, "roomID", "");
			HuntingRoom room = null;
			if (roomID == "")
			{
				foreach (HuntingRoom open in rooms.Values)
					if (open.stageID == player.stageID && open.Joinable)
					{
						room = open;
						break;
					}
				if (room == null)
				{
					Error(player, "no open room");
					return;
				}
			}
			else if (!rooms.TryGetValue(roomID, out room))
			{
				player.invites.Remove(roomID);
				Error(player, "the room is gone");
				return;
			}
			if (!CanSit(player, room.stageID, teamID))
				return;
			bool invited = player.invites.ContainsKey(room.roomID);
			if (room.FreeSeat() < 0 || (room.isStarted && !room.midJoin) || (!room.canJoin && !invited) || room.gameOver)
			{
				Error(player, "the room cannot be joined");
				return;
			}
			player.stageID = room.stageID;
			Join(player, room, teamID);
		}

		static void ChangeTeam(HuntingPlayer player, Dictionary<string, object> data)
		{
			int teamID = P.Int(data, "teamID");
			if (HuntingData.TeamHeroes(player.User, teamID).Count == 0)
			{
				Error(player, "unknown or empty team " + teamID);
				return;
			}
			player.teamID = teamID;
			HuntingRoom room = player.room;
			if (room == null)
			{
				player.Send("roomInfo", new Dictionary<string, object> { { "room", null }, { "isStarted", false } });
				return;
			}
			HuntingRoom.Seat seat = room.seats[room.IndexOf(player.userID)];
			if (seat.inBattle)
			{
				Error(player, "the battle has started");
				return;
			}
			seat.teamID = teamID;
			player.Send("roomInfo", room.RoomInfo());
		}

		static void Invite(HuntingPlayer player, Dictionary<string, object> data)
		{
			int userID = P.Int(data, "userID");
			HuntingRoom room = player.room;
			if (room == null)
			{
				Error(player, "not in a room");
				return;
			}
			UserState friend = Store.Get(userID);
			if (friend == null || userID == player.userID)
			{
				player.Send("error", new Dictionary<string, object> { { "code", ErrorCode.USER_NOT_FOUND }, { "message", "user not found" } });
				return;
			}
			HuntingPlayer invited;
			if (!HuntingServer.players.TryGetValue(userID, out invited))
			{
				invited = new HuntingPlayer { userID = userID };
				HuntingServer.players[userID] = invited;
			}
			invited.invites[room.roomID] = player.userID;
			invited.Send("inviteList", Invites(invited));
			player.Send("friendInvite", HuntingRoom.RoomUser(userID, HuntingData.FirstTeam(friend), false, false));
		}

		static Dictionary<string, object> Invites(HuntingPlayer player)
		{
			List<object> list = new List<object>();
			foreach (KeyValuePair<string, int> invite in new List<KeyValuePair<string, int>>(player.invites))
			{
				HuntingRoom room;
				if (!rooms.TryGetValue(invite.Key, out room))
				{
					player.invites.Remove(invite.Key);
					continue;
				}
				if (room.FreeSeat() < 0 || (room.isStarted && !room.midJoin))
					continue;
				HuntingPlayer from;
				int team = HuntingServer.players.TryGetValue(invite.Value, out from) ? from.teamID : 0;
				list.Add(new Dictionary<string, object> {
					{ "roomID", room.roomID }, { "stageID", room.stageID },
					{ "user", HuntingRoom.RoomUser(invite.Value, team, false, room.leader == invite.Value) } });
			}
			return new Dictionary<string, object> { { "invites", list } };
		}

		static void Ready(HuntingPlayer player)
		{
			HuntingRoom room = player.room;
			if (room == null)
			{
				Error(player, "not in a room");
				return;
			}
			HuntingRoom.Seat seat = room.seats[room.IndexOf(player.userID)];
			seat.ready = !seat.ready;
			Dictionary<string, object> info = room.RoomInfo();
			player.Send("roomInfo", info);
			HuntingServer.SendRoom(room, "roomInfo", info, player.userID);
		}

		static void Kick(HuntingPlayer player, Dictionary<string, object> data)
		{
			HuntingRoom room = player.room;
			int userID = P.Int(data, "userID");
			if (room == null || room.leader != player.userID || userID == player.userID || room.IndexOf(userID) < 0)
			{
				Error(player, "cannot kick");
				return;
			}
			HuntingPlayer kicked = HuntingServer.players[userID];
			room.seats[room.IndexOf(userID)] = null;
			kicked.room = null;
			kicked.Send("isKicked", new Dictionary<string, object> { { "roomID", room.roomID }, { "userID", userID } });
			Dictionary<string, object> info = room.RoomInfo();
			player.Send("roomInfo", info);
			HuntingServer.SendRoom(room, "roomInfo", info, player.userID);
			RoomCount(room.stageID);
		}

		/// <summary>
		/// The player leaves the room (asked, or the connection closed). A leader leaving a room not
		/// yet started closes it; in a battle the others are told and the turn goes on.
		/// </summary>
		public static void Leave(HuntingPlayer player, bool asked)
		{
			HuntingRoom room = player.room;
			int index = room.IndexOf(player.userID);
			HuntingRoom.Seat seat = room.seats[index];
			room.seats[index] = null;
			player.room = null;
			Dictionary<string, object> notice = new Dictionary<string, object> { { "roomID", room.roomID }, { "userID", player.userID } };
			if (asked)
				player.Send("quitedRoom", room.RoomInfo());
			if (room.Count == 0 || (!room.isStarted && room.leader == player.userID))
			{
				Close(room, notice);
			}
			else
			{
				if (room.leader == player.userID)
					room.leader = new List<int>(room.UserIDs())[0];
				if (seat.inBattle)
					HuntingBattle.PlayerLeft(room, index);
				else
					HuntingServer.SendRoom(room, "roomInfo", room.RoomInfo());
			}
			RoomCount(room.stageID);
		}

		public static void Close(HuntingRoom room, Dictionary<string, object> notice)
		{
			rooms.Remove(room.roomID);
			foreach (int userID in new List<int>(room.UserIDs()))
			{
				HuntingPlayer p = HuntingServer.players[userID];
				p.room = null;
				if (notice != null)
					p.Send("roomClosed", notice);
			}
			for (int i = 0; i < HuntingRoom.SEATS; i++)
				room.seats[i] = null;
		}

		/// <summary>
		/// The leader starts the battle once everyone else is ready; a player who joined a started
		/// room enters its battle.
		/// </summary>
		static void StartBattle(HuntingPlayer player)
		{
			HuntingRoom room = player.room;
			if (room == null)
			{
				Error(player, "not in a room");
				return;
			}
			if (room.isStarted)
			{
				HuntingBattle.Enter(room, room.IndexOf(player.userID));
				return;
			}
			if (room.leader != player.userID)
			{
				Error(player, "only the leader starts the battle");
				return;
			}
			foreach (HuntingRoom.Seat seat in room.seats)
				if (seat != null && seat.userID != room.leader && !seat.ready)
				{
					Error(player, "not everyone is ready");
					return;
				}
			HuntingBattle.Start(room);
			RoomCount(room.stageID);
		}
	}
}
