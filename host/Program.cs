// The start: does the engine's part and no more. It registers what each scene holds (Scenes: its root
// objects and their components; the rest of a scene's wiring is the blank placeholders a
// component's saved fields get), loads the first scene and runs the engine stand-in's frame loop
// until the process is ended (--frames N: stop after N frames; --scene NAME: start on that scene,
// e.g. the developer test screen Scenes.DB_TEST).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static void Main(string[] args)
	{
		int frames = -1;
		string scene = ScreenId.COVER_PAGE;
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "--frames")
				frames = int.Parse(args[i + 1]);
			if (args[i] == "--scene")
				scene = args[i + 1];
		}
		Scenes.Register();
		SceneManager.LoadScene(scene);
		EngineLoop.Run(frames);
		Console.WriteLine(EngineLoop.FrameCount + " frames");
	}
}
