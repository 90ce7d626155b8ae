// Part of the game-server stand-in: one hunting websocket connection (WebSocketSharp behaviour);
// hands its messages to HuntingServer and sends JSON {"type", "data"} back.
using System.Collections.Generic;
using MiniJSON;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
	public class HuntingSocket : WebSocketBehavior
	{
		/// <summary>The player signed in on this connection (null before init).</summary>
		public HuntingPlayer player;

		protected override void OnMessage(MessageEventArgs e)
		{
			if (e.IsText)
				HuntingServer.Handle(this, e.Data);
		}

		protected override void OnClose(CloseEventArgs e)
		{
			HuntingServer.Closed(this);
		}

		public void Push(string type, Dictionary<string, object> data)
		{
			if (State != WebSocketState.Open)
				return;
			Dictionary<string, object> message = new Dictionary<string, object> { { "type", type }, { "data", data ?? new Dictionary<string, object>() } };
			Send(Json.Serialize(message));
		}
	}
}
