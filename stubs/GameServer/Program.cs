// Part of the game-server stand-in: the start. Reads the addresses from the settings
// GAME_SERVER_URL (HTTP API) and GAME_SOCKET_URL (hunting websocket), loads the data set and serves.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string url = Setting("GAME_SERVER_URL", "http://127.0.0.1:8080/");
			if (!url.EndsWith("/"))
				url += "/";
			string socketUrl = Setting("GAME_SOCKET_URL", "ws://127.0.0.1:8081/hunting");
			DataSet.Load();
			Server.Start(url);
			HuntingServer.Start(socketUrl);
			Console.WriteLine("Game server on " + url + " and " + socketUrl);
			Thread.Sleep(Timeout.Infinite);
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
