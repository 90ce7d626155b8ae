/*
 * Runs a WebSocket server on a loopback port picked free at construction, and each connection gets
 * a Session that points back to this server. An incoming message is parsed, passed to the reply
 * function, recorded, and answered with one message per returned pair, in list order. Answered
 * counts messages whose replies have all been sent. A test can therefore wait on Answered rather
 * than on Messages, which grows before the replies go out.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using MiniJSON;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameTests
{
	/// <summary>
	/// Test-only hunting socket server (WebSocketSharp) on 127.0.0.1 with a port picked free at run
	/// time, path /hunting. It records every message {"request", "data"} and answers each with the
	/// messages {"type", "data"} that the test's reply function returns for it.
	/// </summary>
	public sealed class FakeHuntingServer : IDisposable
	{
		public class Received
		{
			public string request;
			public Dictionary<string, object> data;
		}

		class Session : WebSocketBehavior
		{
			public FakeHuntingServer owner;

			protected override void OnMessage(MessageEventArgs e)
			{
				Dictionary<string, object> message = Json.Deserialize(e.Data) as Dictionary<string, object>;
				Received r = new Received();
				r.request = message["request"] as string;
				r.data = message["data"] as Dictionary<string, object>;
				// The reply function runs before the message is recorded, so it never sees its own
				// message in Messages.
				List<KeyValuePair<string, object>> answers = owner.reply(r);
				lock (owner.received) owner.received.Add(r);
				// A null answer list records the message but never counts it as answered.
				if (answers == null)
					return;
				foreach (KeyValuePair<string, object> a in answers)
				{
					Dictionary<string, object> m = new Dictionary<string, object>();
					m.Add("type", a.Key);
					m.Add("data", a.Value);
					Send(Json.Serialize(m));
				}
				// Counted only after every answer is sent; the received list's lock guards this
				// counter too.
				lock (owner.received) owner.answered++;
			}
		}

		readonly WebSocketServer server;
		readonly Func<Received, List<KeyValuePair<string, object>>> reply;
		readonly List<Received> received = new List<Received>();
		int answered;

		public string Url { get; private set; }

		public FakeHuntingServer(Func<Received, List<KeyValuePair<string, object>>> reply)
		{
			this.reply = reply;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new WebSocketServer(IPAddress.Loopback, port, false);
			// The factory hands each new session a reference to this server.
			server.AddWebSocketService<Session>("/hunting", () => new Session { owner = this });
			server.Start();
			Url = "ws://127.0.0.1:" + port + "/hunting";
		}

		public List<Received> Messages
		{
			get { lock (received) return new List<Received>(received); }
		}

		/// <summary>Messages answered so far (all replies sent).</summary>
		public int Answered
		{
			get { lock (received) return answered; }
		}

		public int Sessions
		{
			get { return server.WebSocketServices["/hunting"].Sessions.Count; }
		}

		public void CloseSessions(ushort code, string reason)
		{
			WebSocketSessionManager sessions = server.WebSocketServices["/hunting"].Sessions;
			// ActiveIDs is copied first because closing sessions changes the set being walked.
			foreach (string id in new List<string>(sessions.ActiveIDs))
				sessions.CloseSession(id, code, reason);
		}

		public void Dispose()
		{
			server.Stop();
		}
	}
}
