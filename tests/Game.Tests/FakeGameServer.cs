/*
 * Serves HTTP on a loopback port picked free at construction, handling requests one at a time on a
 * background thread. Each call is recorded with its path, authorization header, query, raw param
 * and decrypted JSON, then answered with the reply function's text. A reply function that returns
 * null or throws yields HTTP 500 with an empty body. Calls hands out a copy, so tests can read it
 * while requests still arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace GameTests
{
	/// <summary>
	/// Test-only game server on 127.0.0.1 (port picked free at run time). It reads the form field
	/// "param", decrypts it with the game's Crypto, records the call and answers with the text the
	/// test's reply function builds (null: HTTP 500 with an empty body).
	/// </summary>
	public sealed class FakeGameServer : IDisposable
	{
		/// <summary>
		/// One received request: path without the leading slash, the encrypted param as sent and
		/// its decrypted dictionary, which is null when the decrypted text is not a JSON object.
		/// </summary>
		public class Call
		{
			public string path;
			public string authorization;
			public System.Collections.Specialized.NameValueCollection query;
			public string rawParam;
			public Dictionary<string, object> param;
		}

		readonly HttpListener listener = new HttpListener();
		readonly string key;
		readonly Func<Call, string> reply;
		readonly List<Call> calls = new List<Call>();

		public string Url { get; private set; }

		public FakeGameServer(string key, Func<Call, string> reply)
		{
			this.key = key;
			this.reply = reply;
			// Binding port 0 lets the system pick a free port; the probe is stopped so the HTTP
			// listener can take it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public List<Call> Calls
		{
			// Returns a snapshot under the lock, since the serve thread keeps adding.
			get { lock (calls) return new List<Call>(calls); }
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				string body;
				using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				Call call = new Call();
				call.path = ctx.Request.Url.AbsolutePath.TrimStart('/');
				call.authorization = ctx.Request.Headers["authorization"];
				call.query = ctx.Request.QueryString;
				call.rawParam = HttpUtility.ParseQueryString(body)["param"];
				// A missing param is decrypted as an empty string.
				call.param = MiniJSON.Json.Deserialize(Crypto.Decrypt(call.rawParam ?? string.Empty, key)) as Dictionary<string, object>;
				// The call is recorded before the reply is built, so it is listed even when the
				// reply fails.
				lock (calls) calls.Add(call);
				string text;
				try { text = reply(call); }
				catch (Exception) { text = null; }
				ctx.Response.StatusCode = text == null ? 500 : 200;
				byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
