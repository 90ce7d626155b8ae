// Part of the game-server stand-in: the hunting battle. The server keeps the turn order and relays
// the mover's actions to the others: every player readies (ready {messageID}); when all are, the
// next mover's turn starts (readyOK, new shared seeds, time-out). The mover's flick (action,
// move), skills, hero changes and items are relayed with the last action as "room.lastAction";
// the end of the mover's turn (monster, changeMap, pass, a leave or a time-out) goes to everyone
// as nextUserTurn, after which all ready again (a mover whose hero moves again sends its save
// instead of its ready and moves once more). Chat, emoji and marks go to all. While the team is
// down the leader moves: he buys a continue (continue) or ends the hunt (endBattle). The stage end
// of each player is the HTTP stage end; its reply is the player's "result" (all get theirs after
// the turn in which the boss fell).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class HuntingBattle
	{
		/// <summary>Seconds past the time-out before a mover who did not act loses the turn.</summary>
		const int NO_SHOW_GRACE = 15;
		/// <summary>Seconds a mover who acted may take to finish the turn after the time-out.</summary>
		const int ACT_GRACE = 90;
		/// <summary>Seconds to wait for every player's ready before going on without the missing.</summary>
		const int READY_WAIT = 40;
		/// <summary>Seconds the others have to send their own stage end after the first.</summary>
		const int END_WAIT = 15;

		static long Now()
		{
			return HuntingData.UnixNow();
		}

		static int TurnSeconds(HuntingRoom room)
		{
			Dictionary<string, object> boss = HuntingData.Boss(room.stageID);
			return boss != null ? P.Int(boss, "turnSeconds", 30) : 30;
		}

		static HuntingPlayer Player(int userID)
		{
			HuntingPlayer p;
			return HuntingServer.players.TryGetValue(userID, out p) ? p : null;
		}

		/// <summary>The player's heroes as the battle uses them: teamID is the slot in the team, a start position per map.</summary>
		static List<object> Heroes(Dictionary<string, object> start, int maps)
		{
			List<object> list = new List<object>();
			List<object> heroes = P.List(start, "stageHero") ?? new List<object>();
			for (int i = 0; i < heroes.Count; i++)
			{
				Dictionary<string, object> hero = (Dictionary<string, object>)heroes[i];
				hero["teamID"] = i;
				List<object> pos = P.List(hero, "pos");
				object first = pos != null && pos.Count > 0 ? pos[0] : new Dictionary<string, object> { { "x", 0 }, { "y", 0 } };
				List<object> all = new List<object>();
				for (int m = 0; m < maps; m++)
					all.Add(first);
				hero["pos"] = all;
				list.Add(hero);
			}
			return list;
		}

		/// <summary>Starts the stage for the seat's player; false (and the refusal sent) when it is refused.</summary>
		static bool StartSeat(HuntingRoom room, int index, HuntingPlayer asking)
		{
			HuntingRoom.Seat seat = room.seats[index];
			HuntingPlayer player = Player(seat.userID);
			string error;
			Dictionary<string, object> start = HuntingData.Start(player, room.stageID, seat.teamID, out error);
			if (start == null)
			{
				string text = HuntingData.Name(player.User) + ": " + error;
				Dictionary<string, object> e = new Dictionary<string, object> { { "code", ErrorCode.CLIENT }, { "message", text } };
				asking.Send("error", e);
				if (player != asking)
					player.Send("error", e);
				return false;
			}
			seat.stageHero = Heroes(start, HuntingData.Maps(room.stageID));
			seat.userStageID = P.Int(P.Dict(start, "stage"), "userStageID");
			if (room.stageData == null)
			{
				start.Remove("stageHero");
				start.Remove("stageFriend");
				room.stageData = start;
			}
			return true;
		}

		/// <summary>The battle for one player: the room with the player's own play id.</summary>
		static Dictionary<string, object> ForSeat(Dictionary<string, object> room, HuntingRoom.Seat seat)
		{
			Dictionary<string, object> copy = new Dictionary<string, object>(room);
			Dictionary<string, object> stage = P.Dict(room, "stage");
			if (stage != null)
			{
				stage = new Dictionary<string, object>(stage);
				stage["userStageID"] = seat.userStageID;
				copy["stage"] = stage;
			}
			return new Dictionary<string, object> { { "room", copy }, { "serverTime", Now() } };
		}

		/// <summary>The leader started: every player gets the battle (nextUserTurn), then all ready.</summary>
		public static void Start(HuntingRoom room)
		{
			HuntingPlayer leader = Player(room.leader);
			for (int i = 0; i < HuntingRoom.SEATS; i++)
				if (room.seats[i] != null && !StartSeat(room, i, leader))
					return;
			room.isStarted = true;
			foreach (HuntingRoom.Seat seat in room.seats)
				if (seat != null)
				{
					seat.inBattle = true;
					seat.midJoin = false;
				}
			room.messageID = 0;
			room.userTurn = 0;
			room.userMove = room.IndexOf(room.leader);
			room.currentAction = "start";
			room.currentType = "start";
			room.NewSeed();
			ToReady(room);
			Dictionary<string, object> payload = room.BattleRoom(true);
			foreach (HuntingRoom.Seat seat in room.seats)
				if (seat != null)
					Player(seat.userID).Send("nextUserTurn", ForSeat(payload, seat));
			room.updateInfo = false;
		}

		/// <summary>A player who joined the started room enters its battle; the others are told.</summary>
		public static void Enter(HuntingRoom room, int index)
		{
			HuntingRoom.Seat seat = room.seats[index];
			HuntingPlayer player = Player(seat.userID);
			if (!seat.inBattle)
			{
				if (!StartSeat(room, index, player))
					return;
				seat.inBattle = true;
				seat.midJoin = true;
				room.updateInfo = true;
				HuntingServer.SendBattle(room, "newPlayer", new Dictionary<string, object> { { "playerIndex", index } }, seat.userID);
			}
			player.Send("nextUserTurn", ForSeat(room.BattleRoom(true), seat));
		}

		/// <summary>The battle requests; false for requests the lobby handles.</summary>
		public static bool Handle(HuntingPlayer player, HuntingRoom room, string request, Dictionary<string, object> data)
		{
			int index = room.IndexOf(player.userID);
			bool isMover = index == room.userMove && room.phase == "action";
			switch (request)
			{
			case "ready":
				// A player who joined the running battle is in step from his first ready, whenever it comes.
				if (room.seats[index].midJoin || (room.phase == "ready" && P.Int(data, "messageID") == room.messageID))
				{
					if (room.phase == "ready")
						room.readySet.Add(player.userID);
					room.seats[index].midJoin = false;
					CheckReady(room);
				}
				return true;
			case "action":
				if (isMover)
				{
					room.acted = true;
					HuntingServer.SendBattle(room, "actioned", new Dictionary<string, object> { { "action", P.Str(data, "action", "") }, { "userID", player.userID } });
				}
				return true;
			case "move":
				if (index != room.userMove)
					return true;
				if (room.phase == "action" && P.Dict(data, "moveData") != null)
				{
					room.acted = true;
					room.lastAction = data;
					ApplyUsers(room, data);
					room.currentAction = "move";
					Relay(room, "move");
				}
				else if (room.phase == "ready" && room.seats[index].moveAgain)
				{
					// A hero that moves again: the mover's save (instead of its ready); once all
					// are ready the same mover goes on.
					room.seats[index].moveAgain = false;
					room.lastAction = data;
					ApplyUsers(room, data);
					room.readySet.Add(player.userID);
					CheckReady(room);
				}
				return true;
			case "changeMap":
				if (isMover)
				{
					room.lastAction = data;
					room.currentMap = Math.Max(1, Math.Min(HuntingData.Maps(room.stageID), P.Int(data, "nextMap", room.currentMap)));
					ApplyUsers(room, data);
					room.currentAction = "changeMap";
					NextUserTurn(room, true);
				}
				return true;
			case "heroSkill":
			case "changeHero":
				if (isMover)
				{
					room.acted = true;
					room.lastAction = data;
					ApplyUsers(room, data);
					room.currentAction = request;
					Relay(room, request);
				}
				return true;
			case "useItem":
				if (isMover)
				{
					room.acted = true;
					string type = P.Int(data, "type").ToString();
					room.itemUse[type] = P.Int(room.itemUse, type) + 1;
					room.lastAction = data;
					room.currentAction = "useItem";
					// The item is used up as the HTTP item use does; the mover's copy carries the sync.
					Dictionary<string, object> use = HuntingData.UseItem(player, P.Int(data, "type"));
					Dictionary<string, object> message = new Dictionary<string, object> {
						{ "room", room.BattleRoom(false) }, { "timeOut", room.TimeOutText }, { "serverTime", Now() } };
					HuntingServer.SendBattle(room, "useItem", message, player.userID);
					Dictionary<string, object> own = new Dictionary<string, object>(message);
					if (P.Dict(use, "sync") != null)
						own["sync"] = P.Dict(use, "sync");
					player.Send("useItem", own);
					if (P.Dict(use, "error") != null)
						player.Send("error", P.Dict(use, "error"));
				}
				return true;
			case "monster":
				if (isMover)
				{
					room.lastAction = data;
					ApplyUsers(room, data);
					room.seats[index].moveAgain = MovesAgain(data, player.userID);
					room.gameOver = AllDown(data);
					room.bossDown = BossDown(data);
					room.currentAction = "monster";
					NextUserTurn(room, !room.seats[index].moveAgain);
				}
				return true;
			case "pass":
				if (isMover)
				{
					room.currentAction = "pass";
					NextUserTurn(room, true);
				}
				return true;
			case "continue":
				// The leader ends each round of a fallen team with its save; a team up again (the
				// leader moves while the team is down) is a continue bought in diamonds: the leader's
				// copy carries the sync, the others revive.
				if (isMover && room.gameOver && !AllDown(data))
				{
					Dictionary<string, object> paid = HuntingData.Continue(player);
					if (P.Dict(paid, "error") != null)
					{
						player.Send("error", P.Dict(paid, "error"));
						return true;
					}
					room.gameOver = false;
					room.lastAction = data;
					room.currentAction = "continue";
					NextUserTurn(room, true, P.Dict(paid, "sync"));
				}
				return true;
			case "msg":
				HuntingServer.SendBattle(room, "msg", new Dictionary<string, object> {
					{ "message", new Dictionary<string, object> { { "text", P.Str(data, "message", "") }, { "userID", player.userID } } } });
				return true;
			case "emoji":
				HuntingServer.SendBattle(room, "emoji", new Dictionary<string, object> {
					{ "emoji", new Dictionary<string, object> { { "text", P.Int(data, "emoji") }, { "userID", player.userID } } } });
				return true;
			case "mark":
				HuntingServer.SendBattle(room, "mark", new Dictionary<string, object> {
					{ "mark", new Dictionary<string, object> { { "x", P.Double(data, "x") }, { "y", P.Double(data, "y") }, { "userID", player.userID } } } });
				return true;
			case "kickPlayer":
				Kick(room, player, P.Int(data, "userID"));
				return true;
			case "endBattle":
				EndBattle(room, index, data);
				return true;
			}
			return false;
		}

		/// <summary>The points and statistics the mover's message carries for each player.</summary>
		static void ApplyUsers(HuntingRoom room, Dictionary<string, object> data)
		{
			List<object> users = P.List(data, "user");
			if (users == null)
				return;
			foreach (object o in users)
			{
				Dictionary<string, object> u = o as Dictionary<string, object>;
				int at = u != null ? room.IndexOf(P.Int(u, "userID")) : -1;
				if (at < 0)
					continue;
				HuntingRoom.Seat seat = room.seats[at];
				if (P.Has(u, "point"))
				{
					seat.point = Math.Max(0, P.Int(u, "point"));
					seat.kill = P.Int(u, "kill");
					seat.damage = P.Int(u, "damage");
					seat.hurt = P.Int(u, "hurt");
					seat.die = P.Int(u, "die");
				}
			}
		}

		/// <summary>The player's hero moves again (its entry in the message's users says so).</summary>
		static bool MovesAgain(Dictionary<string, object> data, int userID)
		{
			foreach (object o in P.List(data, "user") ?? new List<object>())
			{
				Dictionary<string, object> u = o as Dictionary<string, object>;
				if (u != null && P.Int(u, "userID") == userID && P.Bool(u, "moveAgain"))
					return true;
			}
			return false;
		}

		/// <summary>Every hero reported (id, hp) is down.</summary>
		static bool AllDown(Dictionary<string, object> data)
		{
			List<object> heroes = P.List(data, "hero");
			if (heroes == null || heroes.Count == 0)
				return false;
			foreach (object o in heroes)
				if (P.Int(o as Dictionary<string, object>, "hp") > 0)
					return false;
			return true;
		}

		/// <summary>The stage's boss is among the monsters the message reports at no hp.</summary>
		static bool BossDown(Dictionary<string, object> data)
		{
			foreach (object o in P.List(data, "monster") ?? new List<object>())
			{
				Dictionary<string, object> monster = o as Dictionary<string, object>;
				if (P.Int(monster, "hp") <= 0 && P.Int(DataSet.Find("stageMonster", "stageMonsterID", P.Int(monster, "id")), "isBoss") == 1)
					return true;
			}
			return false;
		}

		/// <summary>Relays the mover's action (its data as room.lastAction) to everyone in the battle.</summary>
		static void Relay(HuntingRoom room, string type)
		{
			Dictionary<string, object> message = new Dictionary<string, object> {
				{ "room", room.BattleRoom(false) }, { "timeOut", room.TimeOutText }, { "serverTime", Now() } };
			HuntingServer.SendBattle(room, type, message);
		}

		static void ToReady(HuntingRoom room)
		{
			room.phase = "ready";
			room.readySet.Clear();
			room.allReadySent = false;
			room.phaseSince = DateTime.UtcNow;
		}

		/// <summary>The mover's turn ends (turnDone: the next seat moves next): everyone syncs and readies; moverSync goes with the mover's copy.</summary>
		static void NextUserTurn(HuntingRoom room, bool turnDone, Dictionary<string, object> moverSync = null)
		{
			if (turnDone)
			{
				room.turnDone = true;
				HuntingRoom.Seat mover = room.seats[room.userMove];
				if (mover != null)
					mover.moved = true;
			}
			room.messageID++;
			ToReady(room);
			Dictionary<string, object> message = new Dictionary<string, object> { { "room", room.BattleRoom(false) }, { "serverTime", Now() } };
			int moverID = moverSync != null ? room.seats[room.userMove].userID : 0;
			HuntingServer.SendBattle(room, "nextUserTurn", message, moverID);
			if (moverSync != null)
				Player(moverID).Send("nextUserTurn", new Dictionary<string, object>(message) { { "sync", moverSync } });
			room.updateInfo = false;
			CheckReady(room);
		}

		/// <summary>Players whose ready the turn waits for: those in the battle (one who joined it too).</summary>
		static List<int> Required(HuntingRoom room)
		{
			List<int> list = new List<int>();
			foreach (HuntingRoom.Seat seat in room.seats)
				if (seat != null && seat.inBattle)
					list.Add(seat.userID);
			return list;
		}

		static void CheckReady(HuntingRoom room)
		{
			if (room.phase != "ready")
				return;
			List<int> required = Required(room);
			HuntingRoom.Seat mover = room.seats[room.userMove];
			bool othersReady = required.TrueForAll(id => room.readySet.Contains(id) || (mover != null && mover.userID == id));
			if (othersReady && !room.allReadySent)
			{
				room.allReadySent = true;
				HuntingServer.SendBattle(room, "allReady", new Dictionary<string, object>());
			}
			if (required.Count > 0 && required.TrueForAll(id => room.readySet.Contains(id)))
				BeginTurn(room);
		}

		/// <summary>Everyone is ready: the next mover's turn starts with new seeds and a time-out (the hunt ends when the boss fell).</summary>
		static void BeginTurn(HuntingRoom room)
		{
			if (room.bossDown)
			{
				room.endSince = DateTime.UtcNow;
				room.endParam = new Dictionary<string, object> { { "isWin", true }, { "isGiveUp", false } };
				EndAll(room);
				CheckEnded(room);
				return;
			}
			HuntingRoom.Seat mover = room.seats[room.userMove];
			if (room.turnDone || mover == null || !mover.inBattle || mover.midJoin)
			{
				int next = room.NextMover(room.userMove);
				while (room.seats[next] == null || room.seats[next].midJoin)
					next = room.NextMover(next);
				if (room.turnDone)
					room.userTurn++;
				room.userMove = next;
				room.turnDone = false;
			}
			// While the team is down, the leader moves: the continue is his to buy.
			if (room.gameOver && room.IndexOf(room.leader) >= 0)
				room.userMove = room.IndexOf(room.leader);
			// A new round once everyone has moved.
			List<int> required = Required(room);
			if (required.TrueForAll(id => room.seats[room.IndexOf(id)].moved))
				foreach (HuntingRoom.Seat seat in room.seats)
					if (seat != null)
						seat.moved = false;
			room.NewSeed();
			room.phase = "action";
			room.acted = false;
			room.currentAction = "action";
			room.timeOut = DateTime.UtcNow.AddSeconds(TurnSeconds(room));
			room.phaseSince = DateTime.UtcNow;
			HuntingServer.SendBattle(room, "readyOK", new Dictionary<string, object> {
				{ "room", room.BattleRoom(false) }, { "timeOut", room.TimeOutText }, { "serverTime", Now() } });
			room.updateInfo = false;
		}

		/// <summary>A player of the battle left (the seat is already empty).</summary>
		public static void PlayerLeft(HuntingRoom room, int index)
		{
			if (room.BattleCount == 0)
			{
				HuntingLobby.Close(room, new Dictionary<string, object> { { "roomID", room.roomID }, { "userID", 0 } });
				return;
			}
			room.updateInfo = true;
			HuntingServer.SendBattle(room, "playerLeave", new Dictionary<string, object> { { "playerIndex", index }, { "canPass", room.BattleCount > 1 } });
			if (room.endSince != DateTime.MaxValue)
				CheckEnded(room);
			else if (room.phase == "action" && index == room.userMove)
			{
				room.currentAction = "playerLeave";
				NextUserTurn(room, true);
			}
			else
				CheckReady(room);
		}

		static void Kick(HuntingRoom room, HuntingPlayer leader, int userID)
		{
			int index = room.IndexOf(userID);
			if (leader.userID != room.leader || index < 0 || userID == leader.userID)
				return;
			HuntingPlayer kicked = Player(userID);
			room.seats[index] = null;
			kicked.room = null;
			kicked.Send("isKicked", new Dictionary<string, object> { { "roomID", room.roomID }, { "userID", userID } });
			room.updateInfo = true;
			if (room.phase == "action" && index == room.userMove)
			{
				// The next player moves at once, with a fresh time.
				room.userMove = room.NextMover(index);
				room.userTurn++;
				room.acted = false;
				room.NewSeed();
				room.timeOut = DateTime.UtcNow.AddSeconds(TurnSeconds(room));
			}
			HuntingServer.SendBattle(room, "kickPlayer", new Dictionary<string, object> {
				{ "room", room.BattleRoom(false) }, { "timeOut", room.TimeOutText }, { "serverTime", Now() } });
			room.updateInfo = false;
			CheckReady(room);
		}

		/// <summary>
		/// A player's stage end: its result comes from the HTTP stage end. The others send theirs
		/// too; the ones that do not are ended alike after a while, then the room closes. A give
		/// up ends only that player's battle (he leaves; the others play on).
		/// </summary>
		static void EndBattle(HuntingRoom room, int index, Dictionary<string, object> data)
		{
			HuntingRoom.Seat seat = room.seats[index];
			if (seat.ended)
				return;
			if (room.endSince == DateTime.MaxValue && !P.Bool(data, "isGiveUp"))
			{
				room.endSince = DateTime.UtcNow;
				room.endParam = new Dictionary<string, object> {
					{ "isWin", P.Bool(data, "isWin") }, { "isGiveUp", P.Bool(data, "isGiveUp") }, { "rating", P.Int(data, "rating", 1) } };
			}
			End(room, seat, data);
			// After a lost battle only the leader ends it (the others wait on the lose screen): all end now.
			if (room.gameOver)
				EndAll(room);
			CheckEnded(room);
		}

		/// <summary>Ends the battle of every player who has no result yet, with the first stage end's outcome.</summary>
		static void EndAll(HuntingRoom room)
		{
			if (room.endSince == DateTime.MaxValue)
			{
				room.endSince = DateTime.UtcNow;
				room.endParam = new Dictionary<string, object> { { "isWin", false }, { "isGiveUp", false } };
			}
			foreach (HuntingRoom.Seat seat in room.seats)
				if (seat != null && seat.inBattle && !seat.ended)
					End(room, seat, room.endParam);
		}

		static void End(HuntingRoom room, HuntingRoom.Seat seat, Dictionary<string, object> data)
		{
			seat.ended = true;
			HuntingPlayer player = Player(seat.userID);
			Dictionary<string, object> param = new Dictionary<string, object>(data);
			param["userStageID"] = seat.userStageID;
			param["stageID"] = room.stageID;
			Dictionary<string, object> reply = HuntingData.End(player, param);
			Dictionary<string, object> result = P.Dict(reply, "result");
			if (result != null)
				result["huntingPoint"] = new Dictionary<string, object> {
					{ "damage", seat.damage }, { "kill", seat.kill }, { "hurt", seat.hurt }, { "die", seat.die },
					{ "point", seat.point }, { "totalPoint", room.TotalPoint } };
			player.Send(P.Dict(reply, "error") != null ? "error" : "result", P.Dict(reply, "error") ?? reply);
		}

		/// <summary>Closes the room once every player in the battle has its result.</summary>
		static void CheckEnded(HuntingRoom room)
		{
			foreach (HuntingRoom.Seat seat in room.seats)
				if (seat != null && seat.inBattle && !seat.ended)
					return;
			HuntingLobby.Close(room, null);
		}

		/// <summary>Every second: turns, lose screens and ready waits that ran out, stage ends not sent.</summary>
		public static void Tick(HuntingRoom room)
		{
			DateTime now = DateTime.UtcNow;
			if (room.endSince != DateTime.MaxValue)
			{
				if (now > room.endSince.AddSeconds(END_WAIT))
				{
					EndAll(room);
					CheckEnded(room);
				}
				return;
			}
			if (room.phase == "action" && room.gameOver && now > room.timeOut.AddSeconds(NO_SHOW_GRACE))
			{
				// Lost and the leader did not continue in time: the battle ends as a loss.
				EndAll(room);
				CheckEnded(room);
			}
			else if (room.phase == "action" && now > room.timeOut.AddSeconds(room.acted ? ACT_GRACE : NO_SHOW_GRACE))
			{
				room.currentAction = "playerNoShow";
				NextUserTurn(room, true);
			}
			else if (room.phase == "ready" && now > room.phaseSince.AddSeconds(READY_WAIT))
			{
				foreach (int id in Required(room))
					room.readySet.Add(id);
				CheckReady(room);
			}
		}
	}
}
