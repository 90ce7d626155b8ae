using UnityEngine;
using System;
using System.Collections.Generic;
using WebSocketSharp;
using MiniJSON;

/// <summary>
/// The hunting websocket client. Requests go out as JSON {"request": name, "data": {...}}; the
/// server answers and pushes JSON {"type": resultType, "data": {...}}. Each message is handed to
/// the callback set for its type, as the JSON text of its "data". A callback given to emit with
/// an expected result is used once for the next message of that type, ahead of the one set with
/// setCallback. Socket events arrive on the socket's own thread; they are queued and delivered on
/// the engine's main thread from Update.
/// </summary>
public class SocketController : MonoBehaviour
{
	const string DEFAULT_URL = "ws://127.0.0.1:8081/hunting";

	private static SocketController mInstance;

	private WebSocket socket;
	private Action<string> connectCallback;
	private Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();
	private Dictionary<string, Queue<Action<string>>> resultCallbacks = new Dictionary<string, Queue<Action<string>>>();
	// The result types of the waiting one-time callbacks, in the order their requests went out.
	private List<string> waitingResults = new List<string>();
	private Queue<KeyValuePair<string, string>> received = new Queue<KeyValuePair<string, string>>();
	private readonly object receivedLock = new object();

	/// <summary>
	/// The first access creates the "[SocketController]" object, which lives across scenes.
	/// </summary>
	public static SocketController instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("[SocketController]");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<SocketController>();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// The socket address: the setting GAME_SOCKET_URL.
	/// </summary>
	public static string url
	{
		get
		{
			string value = Environment.GetEnvironmentVariable("GAME_SOCKET_URL");
			return string.IsNullOrEmpty(value) ? DEFAULT_URL : value;
		}
	}

	public bool isConnected
	{
		get { return socket != null && socket.ReadyState == WebSocketState.Open; }
	}

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
	}

	/// <summary>
	/// Delivers the messages received since the last frame, in order, on the main thread.
	/// </summary>
	void Update()
	{
		while (true)
		{
			KeyValuePair<string, string> message;
			lock (receivedLock)
			{
				if (received.Count == 0)
				{
					break;
				}
				message = received.Dequeue();
			}
			dispatch(message.Key, message.Value);
		}
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			disconnect();
			mInstance = null;
		}
	}

	/// <summary>
	/// Opens the socket. callback runs (on the main thread) each time the connection opens.
	/// An open connection is closed first.
	/// </summary>
	public void connect(Action<string> callback)
	{
		disconnect();
		connectCallback = callback;
		WebSocket ws = new WebSocket(url);
		socket = ws;
		ws.OnMessage += (sender, e) => onMessage(e.Data);
		ws.OnError += (sender, e) =>
		{
			Dictionary<string, object> error = new Dictionary<string, object>();
			error.Add("message", e.Message);
			enqueue(SocketResultType.error, Json.Serialize(error));
		};
		ws.OnClose += (sender, e) =>
		{
			// Only the socket in use reports its close; one replaced by connect or closed by
			// disconnect does not.
			if (socket != ws)
			{
				return;
			}
			Dictionary<string, object> close = new Dictionary<string, object>();
			close.Add("code", (int)e.Code);
			close.Add("reason", e.Reason);
			enqueue(SocketResultType.disconnected, Json.Serialize(close));
		};
		// The library's own ConnectAsync/CloseAsync/SendAsync use delegate BeginInvoke, which .NET
		// does not support: connecting and closing run on a task, sending is done in place (in order).
		// The open is told once Connect has returned: the library's open step also hands a message
		// that came during OnOpen on through BeginInvoke, so nothing may be sent before it ends.
		System.Threading.Tasks.Task.Run(() =>
		{
			ws.Connect();
			if (ws.ReadyState == WebSocketState.Open)
			{
				enqueue(SocketResultType.connected, "{}");
			}
		});
	}

	/// <summary>
	/// Closes the socket. Pending one-time result callbacks are dropped; callbacks set with
	/// setCallback stay.
	/// </summary>
	public void disconnect()
	{
		WebSocket ws = socket;
		socket = null;
		resultCallbacks.Clear();
		waitingResults.Clear();
		if (ws != null)
		{
			if (ws.ReadyState == WebSocketState.Open || ws.ReadyState == WebSocketState.Connecting)
			{
				System.Threading.Tasks.Task.Run(() => ws.Close());
			}
		}
	}

	/// <summary>
	/// The callback for every message of the given result type (null removes it).
	/// </summary>
	public void setCallback(string resultType, Action<string> callback)
	{
		if (callback == null)
		{
			callbacks.Remove(resultType);
		}
		else
		{
			callbacks[resultType] = callback;
		}
	}

	/// <summary>
	/// Sends a request that expects no particular answer.
	/// </summary>
	public void emit(string request, Dictionary<string, object> data = null)
	{
		send(request, data);
	}

	/// <summary>
	/// Sends a request; callback gets the next message of type resultType, unless an error answers
	/// the request first.
	/// </summary>
	public void emit(string request, string resultType, Dictionary<string, object> data, Action<string> callback)
	{
		// The reply is delivered from Update on this same thread, so registering after sending
		// cannot miss it; a request that could not be sent registers nothing.
		if (send(request, data) && callback != null && !string.IsNullOrEmpty(resultType))
		{
			if (!resultCallbacks.ContainsKey(resultType))
			{
				resultCallbacks.Add(resultType, new Queue<Action<string>>());
			}
			resultCallbacks[resultType].Enqueue(callback);
			waitingResults.Add(resultType);
		}
	}

	bool send(string request, Dictionary<string, object> data)
	{
		Dictionary<string, object> message = new Dictionary<string, object>();
		message.Add("request", request);
		message.Add("data", data != null ? data : new Dictionary<string, object>());
		string text = Json.Serialize(message);
		if (!isConnected)
		{
			Debug.LogWarning("SocketController: not connected, dropped " + text);
			Dictionary<string, object> error = new Dictionary<string, object>();
			error.Add("message", "not connected");
			error.Add("request", request);
			enqueue(SocketResultType.error, Json.Serialize(error));
			return false;
		}
		socket.Send(text);
		return true;
	}

	/// <summary>
	/// Runs on the socket thread: splits a message into its type and the JSON text of its data.
	/// </summary>
	void onMessage(string text)
	{
		Dictionary<string, object> message = Json.Deserialize(text) as Dictionary<string, object>;
		if (message == null || !message.ContainsKey("type"))
		{
			Debug.LogWarning("SocketController: unreadable message " + text);
			return;
		}
		string type = message["type"] as string;
		object data = message.ContainsKey("data") ? message["data"] : null;
		enqueue(type, data == null ? "{}" : Json.Serialize(data));
	}

	void enqueue(string type, string data)
	{
		lock (receivedLock)
		{
			received.Enqueue(new KeyValuePair<string, string>(type, data));
		}
	}

	void dispatch(string type, string data)
	{
		if (type == SocketResultType.connected)
		{
			if (connectCallback != null)
			{
				connectCallback(data);
			}
			return;
		}
		if (type == SocketResultType.error && waitingResults.Count > 0)
		{
			// The server refused the oldest waiting request: its one-time callback is dropped.
			resultCallbacks[waitingResults[0]].Dequeue();
			waitingResults.RemoveAt(0);
		}
		Action<string> callback = null;
		Queue<Action<string>> waiting;
		if (resultCallbacks.TryGetValue(type, out waiting) && waiting.Count > 0)
		{
			callback = waiting.Dequeue();
			waitingResults.Remove(type);
		}
		else if (!callbacks.TryGetValue(type, out callback))
		{
			callback = null;
		}
		if (callback != null)
		{
			callback(data);
		}
	}
}
