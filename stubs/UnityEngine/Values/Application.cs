// Stand-in for UnityEngine.Application (data folders, platform facts, opening URLs).
// Partial: the scene-loading members live in Core/ApplicationScenes.cs.
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		// Writable folder for saved data: env GAME_PERSISTENT_DATA_PATH, default "<current dir>/persistent".
		// Created on demand.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Read-only files shipped with the game: env GAME_STREAMING_ASSETS_PATH, default "<program's folder>/StreamingAssets"
		// (shipped beside the build, as Unity ships them).
		public static string streamingAssetsPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
				return Path.GetFullPath(path);
			}
		}

		// The game runs as a desktop program here.
		public static bool isMobilePlatform { get { return false; } }

		// There is no browser or mail program to hand the URL to: it is written to the log.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
