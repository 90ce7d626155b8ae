extern alias GameServerStandIn;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using GS = GameServerStandIn::GameServer;

/// <summary>
/// Each test starts from an empty world: no object an earlier test left (kept across scene loads
/// or not), no player settings, no game-wide data (the view models cache what they read of the
/// card and equipment tables, which differ between tests). The scenes and prefab layouts are the
/// host's (Scenes). Quit ends the program's objects and memory as quitting it would, the
/// device's settings and files kept.
/// </summary>
static class TestWorld
{
	const string EMPTY = "TestWorld.Empty";

	public static void Reset()
	{
		Scenes.Register();
		Quit();
		PlayerPrefs.DeleteAll();
	}

	public static void Quit()
	{
		SceneManager.Register(EMPTY, () => { });
		SceneManager.LoadScene(EMPTY);
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
		{
			if (t != null && t.parent == null)
				Object.Destroy(t.gameObject);
		}
		EngineLoop.Step();
		typeof(GlobalData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		RuntimeData.Reset();
		Clear(typeof(UIHeroData), "cachedHeroFilterDict");
		Clear(typeof(UIEquipmentData), "cachedEquipFavDict");
		StringDefine.Clear();
	}

	static void Clear(System.Type type, string field)
	{
		((System.Collections.IDictionary)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
	}

	static string serverUrl, socketUrl;

	/// <summary>
	/// Points the game (GAME_SERVER_URL, GAME_SOCKET_URL) at the game-server stand-in: its HTTP API and
	/// hunting socket with the shipped data set, started once in this process on free loopback ports.
	/// </summary>
	public static void UseServerStandIn()
	{
		if (serverUrl == null)
		{
			GS.DataSet.Load();
			serverUrl = "http://127.0.0.1:" + FreePort() + "/";
			socketUrl = "ws://127.0.0.1:" + FreePort() + "/hunting";
			GS.Server.Start(serverUrl);
			GS.HuntingServer.Start(socketUrl);
		}
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		System.Environment.SetEnvironmentVariable("GAME_SOCKET_URL", socketUrl);
	}

	static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}
}
