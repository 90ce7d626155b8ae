// The start: does the engine's part and no more. It registers what each scene holds (its root
// objects and their components; the rest of a scene's wiring is the blank placeholders a
// component's saved fields get), loads the first scene and runs the engine stand-in's frame loop
// until the process is ended (--frames N: stop after N frames).
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

static class Program
{
	static void Main(string[] args)
	{
		int frames = -1;
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "--frames")
				frames = int.Parse(args[i + 1]);
		}
		SceneManager.Register(ScreenId.COVER_PAGE, () => new GameObject("CoverPage").AddComponent<CoverPageController>());
		SceneManager.Register(ScreenId.REGISTER_SCREEN, () => new GameObject("CoverPage").AddComponent<CoverPageController>());
		SceneManager.Register(ScreenId.LOADING_SCREEN, () => new GameObject("Loading").AddComponent<UILoadingController>());
		SceneManager.Register(ScreenId.MAIN_SCREEN, () => new GameObject("Main", typeof(EventSystem), typeof(MainUIConfig), typeof(MainUIController)));
		SceneManager.Register(ScreenId.BATTLE_SCREEN, () => new GameObject("Battle").AddComponent<TempSceneController>());
		SceneManager.Register(ScreenId.HUNTER, () => new GameObject("Hunter").AddComponent<TempSceneController_Hunter>());
		SceneManager.Register(ScreenId.STORY_SCENE, () => new GameObject("Story").AddComponent<StoryDialogueHandler>());
		SceneManager.LoadScene(ScreenId.COVER_PAGE);
		EngineLoop.Run(frames);
		Console.WriteLine(EngineLoop.FrameCount + " frames");
	}
}
