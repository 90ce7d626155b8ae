// Part of the game-server stand-in: the hunting websocket (WebSocketSharp.Server, synchronous calls
// only). Clients send {"request": name, "data": {...}}; the server answers and pushes
// {"type": resultType, "data": {...}}. All state is in memory and guarded by Store.Lock; a timer
// ends turns and ready waits that run out and announces boss changes.
using System;
using System.Collections.Generic;
using System.Threading;
using MiniJSON;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
	public static class HuntingServer
	{
		public static readonly Dictionary<int, HuntingPlayer> players = new Dictionary<int, HuntingPlayer>();
		public static readonly Dictionary<string, HuntingRoom> rooms = new Dictionary<string, HuntingRoom>();

		static WebSocketServer server;
		static Timer timer;
		static string lastBosses;

		/// <summary>Serves the socket at url (ws://host:port/path).</summary>
		public static void Start(string url)
		{
			Uri uri = new Uri(url);
			server = new WebSocketServer(uri.GetLeftPart(UriPartial.Authority));
			server.AddWebSocketService<HuntingSocket>(uri.AbsolutePath);
			server.Start();
			lastBosses = Json.Serialize(HuntingData.OpenBosses());
			timer = new Timer(state => Tick(), null, 1000, 1000);
		}

		public static void Error(HuntingSocket socket, int code, string message)
		{
			socket.Push("error", new Dictionary<string, object> { { "code", code }, { "message", message } });
		}

		/// <summary>Handles one message of a connection (on the socket's thread).</summary>
		public static void Handle(HuntingSocket socket, string text)
		{
			Dictionary<string, object> message = Json.Deserialize(text) as Dictionary<string, object>;
			string request = message != null ? P.Str(message, "request") : null;
			Dictionary<string, object> data = message != null ? P.Dict(message, "data") : null;
			if (request == null)
			{
				Error(socket, ErrorCode.CLIENT, "unreadable message");
				return;
			}
			if (data == null)
				data = new Dictionary<string, object>();
			try
			{
				Dispatch(socket, request, data);
			}
			catch (Exception e)
			{
				Console.WriteLine("hunting: " + request + " failed: " + e);
				Error(socket, ErrorCode.PROCESSING, "the server could not process " + request);
			}
		}

		static void Dispatch(HuntingSocket socket, string request, Dictionary<string, object> data)
		{
			lock (Store.Lock)
			{
				if (request == "init")
				{
					HuntingLobby.Init(socket, data);
					return;
				}
				HuntingPlayer player = socket.player;
				if (player == null)
				{
					Error(socket, ErrorCode.RELOGIN, "not signed in");
					return;
				}
				HuntingRoom room = player.room;
				if (room != null && room.isStarted && room.IndexOf(player.userID) >= 0 && room.seats[room.IndexOf(player.userID)].inBattle)
				{
					if (HuntingBattle.Handle(player, room, request, data))
						return;
				}
				if (!HuntingLobby.Handle(player, request, data))
					Error(socket, ErrorCode.CLIENT, "unknown request " + request);
			}
		}

		/// <summary>A connection closed: its player leaves the room (the lobby state of the player stays).</summary>
		public static void Closed(HuntingSocket socket)
		{
			lock (Store.Lock)
			{
				HuntingPlayer player = socket.player;
				if (player == null || player.socket != socket)
					return;
				player.socket = null;
				if (player.room != null)
					HuntingLobby.Leave(player, false);
			}
		}

		public static void SendRoom(HuntingRoom room, string type, Dictionary<string, object> data, int exceptUserID = 0)
		{
			foreach (int userID in new List<int>(room.UserIDs()))
			{
				HuntingPlayer p;
				if (userID != exceptUserID && players.TryGetValue(userID, out p))
					p.Send(type, data);
			}
		}

		/// <summary>Sends to the players in the battle of the room.</summary>
		public static void SendBattle(HuntingRoom room, string type, Dictionary<string, object> data, int exceptUserID = 0)
		{
			foreach (HuntingRoom.Seat seat in room.seats)
			{
				HuntingPlayer p;
				if (seat != null && seat.inBattle && seat.userID != exceptUserID && players.TryGetValue(seat.userID, out p))
					p.Send(type, data);
			}
		}

		static void Tick()
		{
			try
			{
				TickLocked();
			}
			catch (Exception e)
			{
				Console.WriteLine("hunting: timer failed: " + e);
			}
		}

		static void TickLocked()
		{
			lock (Store.Lock)
			{
				foreach (HuntingRoom room in new List<HuntingRoom>(rooms.Values))
					if (room.isStarted)
						HuntingBattle.Tick(room);
				string bosses = Json.Serialize(HuntingData.OpenBosses());
				if (bosses != lastBosses)
				{
					lastBosses = bosses;
					foreach (HuntingPlayer p in players.Values)
						p.Send("huntingBoss", HuntingLobby.District(p, 0));
				}
			}
		}
	}
}
