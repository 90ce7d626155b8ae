// Stand-in for UnityEngine.Screen: the size of the (absent) game window, in pixels.
// Defaults to 1280 x 720; env GAME_SCREEN_WIDTH / GAME_SCREEN_HEIGHT change it.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return Read("GAME_SCREEN_WIDTH", 1280); } }
		public static int height { get { return Read("GAME_SCREEN_HEIGHT", 720); } }

		static int Read(string name, int fallback)
		{
			int v;
			string s = Environment.GetEnvironmentVariable(name);
			return !string.IsNullOrEmpty(s) && int.TryParse(s, out v) && v > 0 ? v : fallback;
		}
	}
}
